/*
 * Reads JSON from one or more URIs and turns it into output rows. dGo.Exec reads its inputs and
 * picks a parser by the JSONFormat input: jp for JSONROWS, dGS for JSON and LDJSON. It configures
 * that parser, then calls Xy once per uri. The parser calls back into aj or aX, and PushRow adds
 * result-code checks, response headers and cookies, the resource column and reflected values
 * before pushing each item. When no repeat elements are given, dGS, dGG and dGl find repeat paths
 * from the token stream themselves; dGG also builds key columns and table-qualified names, and dGl
 * emits one row per discovered path. Their token callbacks keep the first exception in R and
 * ignore every later token.
 */
using System;
using MelmeTro;

namespace dwo200f
{
    
    /// <summary>
    /// Runs one JSON read as an RSB operation and receives row callbacks from its parser (aj, aX),
    /// so the fields below hold both the settings read in Exec and the per-row state used by
    /// PushRow.
    /// </summary>
    internal class dGo : dGk, RSBOperation, dB, dx
    {
        /// <summary>
        /// Set from the "pushrowsnext" input; when true, each pushed row gets a "rows@next"
        /// attribute built from the running row count v.
        /// </summary>
        internal bool P = false;
        
        internal bool r = false;
        
        internal pjk<string> U = new pjk<string>();
        
        /// <summary>
        /// Error messages matching the URIs in U by position; returned by N().
        /// </summary>
        internal pjk<string> I = new pjk<string>();
        
        /// <summary>
        /// Set from "includeresourcecolumns"; when true, every row carries the uri it came from (w)
        /// under the lower-cased dGm.Y name.
        /// </summary>
        internal bool j = false;
        
        /// <summary>
        /// The uri being read right now; PushRow reads it, so it must be set before Xy runs for
        /// that uri.
        /// </summary>
        internal string w = null;
        
        /// <summary>
        /// Names of reflected elements, paired by position with the values in W; used only while
        /// the first row is pushed.
        /// </summary>
        internal string[] A = null;
        
        /// <summary>
        /// Values of reflected elements, set on every row; a null W means no reflected elements
        /// were configured.
        /// </summary>
        internal string[] W = null;
        
        /// <summary>
        /// Attribute indexes of the reflected names, captured on the first row so later rows can
        /// set values by index.
        /// </summary>
        internal int[] p = null;
        
        /// <summary>
        /// Lower-cased response header names to copy onto each row as "header:&lt;name&gt;"
        /// attributes.
        /// </summary>
        internal string[] t = null;
        
        /// <summary>
        /// Response cookie names to copy onto each row as "cookie:&lt;name&gt;" attributes; unlike
        /// headers, their case is kept.
        /// </summary>
        internal string[] cxf = null;
        
        /// <summary>
        /// Running count of rows pushed by PushRow; the value 1 marks the first row, which triggers
        /// the result-code check and the capture of reflected indexes.
        /// </summary>
        internal int v = 0;
        
        internal RSBContext cxe;
        
        internal Gi V;
        
        public string Info()
        {
            string info = "";
            return info;
        }
        
        public void Exec(RSBContext ctx)
        {
            cxe = ctx;
            // Takes V from the "connection" object; it is only used for the per-uri log line and
            // may be null.
            V = ((ro)cxe.GetObject("connection")).Qt();
            // When parsedata is off, only the first uri is handed to Xy and none of the settings
            // below are read.
            if (!Hv.ol(ctx.GetInput("parsedata"), true))
            {
                this.Xy(ctx, ctx.GetInput("uri", 0));
            }
            else
            {
                bool pageIdColumns = Hv.ol(ctx.GetInput("pageidcolumns"), false);
                r = Hv.ol(ctx.GetInput("pusherrorsinresultset"), false);
                this.j = Hv.ol(ctx.GetInput("includeresourcecolumns"), false);
                // Saved indexes are only loaded and stored when pageidcolumns is on; otherwise
                // both stay null and the save step after the loop is skipped.
                dGy savedIndexes = null;
                Nc stateStore = null;
                if (pageIdColumns)
                {
                    stateStore = (Nc)ctx.GetObject("statestore");
                    savedIndexes = (dGy)stateStore.ne("jsonsavedindexes");
                }
                // Header names are lower-cased here so PushRow can look them up in a uniform case.
                int headerCount = ctx.GetInputCount("pushresponseheader");
                if (headerCount > 0)
                {
                    this.t = new string[headerCount];
                    for (int i = 0; i < headerCount; i++)
                    {
                        string header = ctx.GetInput("pushresponseheader", i).ToLower();
                        this.t[i] = header;
                    }
                }
                int cookieCount = ctx.GetInputCount("pushresponsecookie");
                if (cookieCount > 0)
                {
                    cxf = new string[cookieCount];
                    for (int i = 0; i < cookieCount; i++)
                    {
                        string cookie = ctx.GetInput("pushresponsecookie", i);
                        cxf[i] = cookie;
                    }
                }
                P = Hv.ol(ctx.GetInput("pushrowsnext"), false);
                string parentTablePath = ctx.GetInput("parenttablepath");
                // Only the value PUSHEACHENTRY (any case) changes the mode; every other value,
                // including an unknown one, leaves di.aiw.
                int collectionMode = di.aiw;
                if (Hv.om(ctx.GetInput("collectionmode"), "DELIMITED").ToUpper().Equals("PUSHEACHENTRY"))
                {
                    collectionMode = di.C;
                }
                qyj elementMap = new qyj();
                // elementmappath and elementmapname are paired by position, so unequal counts are
                // rejected before any pair is added.
                if (ctx.GetInputCount("elementmappath") != ctx.GetInputCount("elementmapname"))
                {
                    throw new RSBException("JSONGetOps", "You must specify an elementmappath for each elementmapname, and vice versa.");
                }
                for (int i = 0; i < ctx.GetInputItem().GetAttrCount("elementmappath"); i++)
                {
                    elementMap.q(ctx.GetInput("elementmappath", i), ctx.GetInput("elementmapname", i));
                }
                // The result-code and error-message paths are added to the element map under fixed
                // names, so the values they select appear on rows as "resultcodexpath" and
                // "errormsgxpath" attributes, which PushRow checks on the first row.
                if (!Hv.xz(ctx.GetInput("resultcodexpath")))
                {
                    elementMap.q(ctx.GetInput("resultcodexpath"), "resultcodexpath");
                }
                if (!Hv.xz(ctx.GetInput("resultsuccesscode")))
                {
                    elementMap.q(ctx.GetInput("resultsuccesscode"), "resultsuccesscode");
                }
                if (!Hv.xz(ctx.GetInput("errormsgxpath")))
                {
                    elementMap.q(ctx.GetInput("errormsgxpath"), "errormsgxpath");
                }
                // Reflected names and values are paired by position; A and W stay null when no
                // reflected names are given, which turns that feature off in PushRow.
                if (ctx.GetInputCount("reflectedelementname") > 0)
                {
                    if (ctx.GetInputCount("reflectedelementname") != ctx.GetInputCount("reflectedelementvalue"))
                    {
                        throw new RSBException("JSONGetOps", "You must specify an reflectedelementvalue for each reflectedelementname, and vice versa.");
                    }
                    int reflectedCount = ctx.GetInputItem().GetAttrCount("reflectedelementname");
                    A = new string[reflectedCount];
                    W = new string[reflectedCount];
                    for (int i = 0; i < reflectedCount; i++)
                    {
                        A[i] = ctx.GetInput("reflectedelementname", i);
                        W[i] = ctx.GetInput("reflectedelementvalue", i);
                    }
                }
                // JSON maps to 0, JSONROWS to 1 and LDJSON to 2, compared after upper-casing; any
                // other name throws before a parser is built.
                int jsonFormat = 0;
                string formatName = Hv.om(ctx.GetInput("JSONFormat"), "JSON").ToUpper();
                if (formatName.Equals("JSON"))
                {
                    jsonFormat = 0;
                }
                else if (formatName.Equals("JSONROWS"))
                {
                    jsonFormat = 1;
                }
                else if (formatName.Equals("LDJSON"))
                {
                    jsonFormat = 2;
                }
                else
                {
                    throw new RSBException("JSONStreamTableColumnsParser", "Invalid JSONFormat specified: " + formatName);
                }
                // Format 1 (JSONROWS) uses the jp parser, which takes column and row paths instead
                // of repeat elements.
                if (jsonFormat == 1)
                {
                    e = new jp(ctx);
                    e.x(this);
                    e.G(elementMap);
                    e.b(ctx.GetInput("columnspath"));
                    e.T(ctx.GetInput("columnnamepath"));
                    e.r(ctx.GetInput("rowvaluepath"));
                    e.p(ctx.GetInput("rowspath"));
                    e.N(false);
                    e.E(Hv.om(ctx.GetInput("qualifycolumns"), "none"));
                    // rowcolumnmapname and rowcolumnmapalias are also paired by position and
                    // checked for equal counts.
                    qyj rowColumnMap = new qyj();
                    if (ctx.GetInputCount("rowcolumnmapname") != ctx.GetInputCount("rowcolumnmapalias"))
                    {
                        throw new RSBException("JSONGetOps", "You must specify an rowcolumnmapname for each rowcolumnmapalias, and vice versa.");
                    }
                    for (int i = 0; i < ctx.GetInputItem().GetAttrCount("rowcolumnmapname"); i++)
                    {
                        rowColumnMap.q(ctx.GetInput("rowcolumnmapname", i), ctx.GetInput("rowcolumnmapalias", i));
                    }
                    e.c(rowColumnMap);
                    e.J();
                }
                else
                {
                    // Formats 0 and 2 share dGS; LDJSON differs only by the extra K.J("LDJSON")
                    // call below.
                    K = new dGS(ctx);
                    K.N(this);
                    K.k(Hv.ol(ctx.GetInput("getallrepeatelementtags"), false));
                    K.L(collectionMode);
                    // Only the first character of the pathdelimiter input is used, so "::" acts
                    // the same as ":".
                    K.s(Hv.om(ctx.GetInput("pathdelimiter"), ".")[0]);
                    K.Y(Hv.om(ctx.GetInput("acceptcontenttype"), ""));
                    K.v(Hv.om(ctx.GetInput("valuedelimiter"), ","));
                    K.U(Hv.om(ctx.GetInput("qualifycolumns"), "none"));
                    ((dGS)K).N(Hv.om(ctx.GetInput("datamodel"), ""));
                    ((dGS)K).m(false);
                    ((dGS)K).G(false);
                    ((dGS)K).q(Hv.ol(ctx.GetInput("pushkeycolumn"), true));
                    ((dGS)K).D(Hv.om(ctx.GetInput("keycolumnname"), ""));
                    ((dGS)K).J(Hv.om(ctx.GetInput("keycolumntabledelimiter"), ":"));
                    ((dGS)K).A(Hv.om(ctx.GetInput("parenttablename"), ""));
                    ((dGS)K).T(parentTablePath);
                    if (jsonFormat == 2)
                    {
                        K.J("LDJSON");
                    }
                    // Index state saved by an earlier run is passed to the parser before reading,
                    // so it can carry on from that state.
                    if (savedIndexes != null)
                    {
                        ((dGS)K).m(savedIndexes.w);
                    }
                    // A non-empty error-message path switches on an extra dGS flag so that path is
                    // kept available.
                    if (!Hv.xz(ctx.GetInput("errormsgxpath")))
                    {
                        ((dGS)K).s(true);
                    }
                    // Repeat-name map paths and names are paired by position like the element map.
                    qyj repeatNameMap = new qyj();
                    if (ctx.GetInputCount("repeatnameelementmappath") != ctx.GetInputCount("repeatnameelementmapname"))
                    {
                        throw new RSBException("JSONGetOps", "You must specify an repeatnameelementmappath for each repeatnameelementmapname, and vice versa.");
                    }
                    for (int i = 0; i < ctx.GetInputItem().GetAttrCount("repeatnameelementmappath"); i++)
                    {
                        repeatNameMap.q(ctx.GetInput("repeatnameelementmappath", i), ctx.GetInput("repeatnameelementmapname", i));
                    }
                    pjk<string> repeatElements = new pjk<string>();
                    for (int i = 0; i < ctx.GetInputItem().GetAttrCount("repeatelement"); i++)
                    {
                        repeatElements.Add(ctx.GetInput("repeatelement", i));
                    }
                    // The parent table path is also treated as a repeat element, after any
                    // repeatelement inputs.
                    if (!Hv.xz(parentTablePath))
                    {
                        repeatElements.Add(parentTablePath);
                    }
                    // An empty repeatElements list makes dGS.aM switch to finding repeat paths
                    // from the data itself.
                    K.aV(elementMap);
                    K.q(repeatNameMap);
                    K.aM(repeatElements);
                }
                // The failure lists are cleared on each Exec, so b() and N() describe only the
                // latest run.
                U.Clear();
                I.Clear();
                int uriCount = ctx.GetInputCount("uri");
                // With more than one uri, base.p is turned off before reading; with one uri it is
                // left as it was.
                if (uriCount > 1)
                {
                    base.p = false;
                }
                try
                {
                    for (int i = 0; i < uriCount; i++)
                    {
                        try
                        {
                            // K is reset before each uri so state from the previous document does
                            // not carry over.
                            if (K != null)
                            {
                                K.D();
                            }
                            w = ctx.GetInput("uri", i);
                            if (V != null)
                            {
                                V.KQ(2, "[JSON] ", "Reading JSON file at " + w);
                            }
                            // Xy may report a failure either by throwing RSBException or by
                            // leaving an exception in X; both cases are handled below.
                            this.Xy(ctx, w);
                            if (r && X != null)
                            {
                                U.Add(w);
                                I.Add(X.GetMessage());
                                X = null;
                            }
                        }
                        catch (RSBException ex)
                        {
                            // A thrown RSBException is recorded the same way when r is set;
                            // otherwise it ends the whole loop.
                            if (r)
                            {
                                U.Add(w);
                                I.Add(ex.GetMessage());
                                X = null;
                            }
                            else
                            {
                                throw ex;
                            }
                        }
                    }
                }
                finally
                {
                    // this.x() runs whether the loop ends normally or by an exception.
                    this.x();
                }
                // A failure still in X at this point is one that was not collected, so it is
                // thrown after cleanup.
                if (X != null)
                {
                    throw X;
                }
                // After a successful read the parser's current indexes replace the saved ones in
                // the state store, ready for the next page.
                if (stateStore != null && K != null)
                {
                    savedIndexes = new dGy();
                    savedIndexes.w = ((dGS)K).p();
                    stateStore.QV("jsonsavedindexes", savedIndexes);
                }
            }
        }
        
        /// <summary>
        /// Parser callback for a finished row; it pushes the current output item.
        /// </summary>
        public void aj(RSBContext ctx)
        {
            this.PushRow(ctx);
        }
        
        /// <summary>
        /// This callback does nothing.
        /// </summary>
        public void an(RSBContext ctx)
        {
        }
        
        /// <summary>
        /// Second row callback, handled the same way as aj.
        /// </summary>
        public void aX(RSBContext ctx)
        {
            this.PushRow(ctx);
        }
        
        /// <summary>
        /// Adds operation-level attributes to the current output item and pushes it. Because v
        /// counts across the whole Exec, the first-row checks run once per Exec and not once per
        /// uri.
        /// </summary>
        private void PushRow(RSBContext ctx)
        {
            v = v + 1;
            RSBItem item = ctx.GetOutputItem();
            if (v == 1)
            {
                if (item.GetKeyIndex().ContainsKey("resultcodexpath"))
                {
                    // On the first row only: when a result code was mapped, a case-insensitive
                    // mismatch with resultsuccesscode throws with the mapped error message; with
                    // no result code, any mapped error message alone counts as a failure.
                    if (!item.GetAttr("resultcodexpath", 0).ToLower().Equals(ctx.GetInput("resultsuccesscode").ToLower()))
                    {
                        throw new RSBException("JSONGetOps", item.GetAttr("errormsgxpath", 0));
                    }
                }
                else if (item.GetKeyIndex().ContainsKey("errormsgxpath"))
                {
                    throw new RSBException("JSONGetOps", item.GetAttr("errormsgxpath", 0));
                }
            }
            if (P)
            {
                // With P on, row 3 gets rows@next built from the count 3.
                item.SetAttr("rows@next", Hv.xJ(v));
            }
            // Header and cookie values come from base.W, so they are only added when that object
            // exists.
            if (this.t != null && base.W != null)
            {
                qpy<string, string> headers = base.W.J();
                string[] headerNames = this.t;
                for (int i = 0; i < headerNames.Length; i++)
                {
                    string header = headerNames[i];
                    // Each configured header becomes its own attribute, for example "content-type"
                    // becomes "header:content-type".
                    item.SetAttr("header:" + header, headers.D(header));
                }
            }
            if (cxf != null && base.W != null)
            {
                qpy<string, string> cookies = base.W.m();
                string[] cookieNames = cxf;
                for (int i = 0; i < cookieNames.Length; i++)
                {
                    string cookie = cookieNames[i];
                    item.SetAttr("cookie:" + cookie, cookies.D(cookie));
                }
            }
            if (this.j)
            {
                item.SetAttr(dGm.Y.ToLower(), w);
            }
            // The first row sets each reflected name and records its index in p; later rows reuse
            // p and set values by index, which works only if later rows share the first row's
            // attribute layout.
            if (W != null)
            {
                if (v == 1)
                {
                    p = new int[W.Length];
                    for (int i = 0; i < A.Length; i++)
                    {
                        item.SetAttr(A[i], W[i]);
                        p[i] = item.GetAttrIndex(A[i]);
                    }
                }
                else
                {
                    // A is cleared after the first row; later rows only need W and p.
                    A = null;
                    for (int i = 0; i < W.Length; i++)
                    {
                        item.SetAttr(p[i], W[i]);
                    }
                }
            }
            ctx.PushItem();
        }
        
        /// <summary>
        /// Returns the URIs that failed in the latest Exec, in the order they failed.
        /// </summary>
        public pjk<string> b()
        {
            return U;
        }
        
        /// <summary>
        /// Returns the error messages matching b() position by position.
        /// </summary>
        public pjk<string> N()
        {
            return I;
        }
    }
    
    /// <summary>
    /// Holds the index state saved in the state store under "jsonsavedindexes" between runs.
    /// </summary>
    internal sealed class dGy : Wm
    {
        public dc w;
        
        public void ny()
        {
        }
    }
    
    /// <summary>
    /// Document parser that, when no repeat elements are given, takes the first object found inside
    /// an array (or the root "/json") as the repeat path and buffers values seen before that point
    /// so they are not lost.
    /// </summary>
    internal class dGS : dZ
    {
        /// <summary>
        /// Set by aM when no repeat elements were configured; turns on repeat-path discovery in Z
        /// and value buffering in aC.
        /// </summary>
        internal bool u = false;
        
        /// <summary>
        /// True until the first repeat path is found; while it is true, values are buffered in P
        /// rather than only passed on.
        /// </summary>
        internal bool N = true;
        
        /// <summary>
        /// Values seen before the first repeat path, keyed by path; FlushPendingValues writes them
        /// out and then empties the map.
        /// </summary>
        internal qpy<string, string> P = new qpy<string, string>();
        
        public dGS(RSBContext ctx) : 
                base(ctx)
        {
        }
        
        /// <summary>
        /// An empty list clears t so discovered paths can be added to it.
        /// </summary>
        public override void aM(pjk<string> repeatElements)
        {
            base.aM(repeatElements);
            if (repeatElements.dP() == 0)
            {
                this.t.Clear();
                u = true;
            }
        }
        
        public override void Z(string token)
        {
            // After a stored failure every later token is ignored, so only the first exception is
            // kept in R.
            if (((dN)this).R != null)
            {
                return;
            }
            try
            {
                if (u)
                {
                    // The root "json" token registers "/json" as a repeat path, adding it to t
                    // only once.
                    if (ajb == dN.e && token.Equals("json"))
                    {
                        ajf.Y("/json");
                        if (!this.t.Contains("/json"))
                        {
                            this.t.Add("/json");
                        }
                        this.N = false;
                    }
                    else if (this.N && token.Equals("json"))
                    {
                        // A "json" token seen before any repeat path is found is passed to ajf.Y
                        // without being added to t.
                        ajf.Y("/json");
                    }
                    else if (token.Equals("{"))
                    {
                        // The entry at e.B() - 2 is compared with "[" to tell an object that sits
                        // directly inside an array.
                        int parentIndex = e.B() - 2;
                        if (e.k(parentIndex).Equals("["))
                        {
                            // On the first array object, buffered values are written out before
                            // the new row starts.
                            if (this.N)
                            {
                                ajf.p();
                                this.FlushPendingValues();
                            }
                            // The current path is added to t unless aju is 0 and ajf.r() already
                            // holds, and it is never added twice.
                            if (!(aju == 0 && ajf.r()))
                            {
                                string path = ((di)this).W.ToString();
                                if (!this.t.Contains(path))
                                {
                                    this.t.Add(path);
                                }
                            }
                            this.N = false;
                        }
                    }
                }
                base.Z(token);
            }
            catch (Exception ex)
            {
                ((dN)this).R = ex;
            }
        }
        
        protected internal override void aC(string value)
        {
            // Only values met before the first repeat path is found (N true) are buffered, and
            // only when ajg holds a value.
            if (u && this.N && ajg != null)
            {
                string path = ((di)this).W.ToString();
                // A value is buffered when its path is a mapped element (o set and the path found
                // in l), or when aix is set and ajf.r() holds.
                if (this.o && ((di)this).l.ContainsKey(path))
                {
                    P.b(path, ajg);
                }
                else if (aix && ajf.r())
                {
                    P.b(path, ajg);
                }
            }
            base.aC(value);
        }
        
        /// <summary>
        /// Writes each buffered value to ajf: mapped paths through ajf.O with their mapped name,
        /// other paths through ajf.p. The map is then cleared so values are written only once.
        /// </summary>
        private void FlushPendingValues()
        {
            qoZ entries = P.x();
            while (entries.Pn())
            {
                string path = (string)entries.Py();
                if (this.o && ((di)this).l.ContainsKey(path))
                {
                    ajf.O(path, (string)((di)this).l.b(path), P.D(path));
                }
                else
                {
                    ajf.p(path, P.D(path));
                }
            }
            P.Clear();
        }
        
        /// <summary>
        /// Returns the current value of a column, or null when the column is unknown or its index
        /// is beyond the values gathered so far. A nested qot value yields its first entry, so a
        /// repeated element returns only its first value.
        /// </summary>
        public string FM(string column)
        {
            if (ajf.D().ContainsKey(column))
            {
                qot values = ajf.Y();
                if (values.p() > 0)
                {
                    int index = (int)ajf.D().b(column);
                    if (index < values.p())
                    {
                        if (values.L(index) is qot)
                        {
                            return (string)((qot)values.L(index)).L(0);
                        }
                        return (string)values.L(index);
                    }
                }
            }
            return null;
        }
    }
    
    /// <summary>
    /// Document parser with data models (document, flattened documents, relational) that adds key
    /// columns, escapes '/' and '\' in names, and with PARENTTABLES builds table-qualified column
    /// names in cxm.
    /// </summary>
    internal class dGG : jf
    {
        /// <summary>
        /// When false, AddKeyColumn returns at once and no key columns are added.
        /// </summary>
        private bool pushKeyColumn = true;
        
        private string keyColumnName = "_id";
        
        /// <summary>
        /// 1 means PARENTTABLES qualification; 0 means none. aM forces 0 unless dataModel is 1.
        /// </summary>
        private int qualifyMode = 0;
        
        private string tableDelimiter = ":";
        
        private string parentTableName = null;
        
        /// <summary>
        /// 0 for documents, 1 for FLATTENEDDOCUMENTS, 2 for RELATIONAL; set by v.
        /// </summary>
        private int dataModel = 0;
        
        private bool flattenObjects = false;
        
        private bool flattenObjectsWithValues = false;
        
        private bool flattenArrays = false;
        
        private string rootName = "json";
        
        /// <summary>
        /// Set by aM when no repeat elements were given, turning on repeat-path discovery in Z.
        /// </summary>
        private bool collectAllRepeatPaths = false;
        
        /// <summary>
        /// Key column name mapped to the repeat path that first claimed it; Y uses it to detect and
        /// rename clashes.
        /// </summary>
        private qpy<string, string> keyColumns = new qpy<string, string>();
        
        /// <summary>
        /// Old name to new name for key columns renamed by Y after a clash.
        /// </summary>
        private qpy<string, string> renamedKeyColumns = new qpy<string, string>();
        
        private pjk<string> keyColumnList = new pjk<string>();
        
        /// <summary>
        /// Parent key columns added in the relational model, each listed once.
        /// </summary>
        private pjk<string> relationalKeyColumns = new pjk<string>();
        
        /// <summary>
        /// Qualified table prefix for the current nesting; s appends to it and N cuts it back.
        /// </summary>
        protected internal qyl cxm = new qyl(1024);
        
        /// <summary>
        /// One saved cxm mark per open table level, indexed by tablePathDepth; s writes one slot
        /// per level, so open levels must stay below 64.
        /// </summary>
        private int[] tablePathMarks = new int[64];
        
        /// <summary>
        /// Index of the innermost open level in tablePathMarks; -1 when none is open.
        /// </summary>
        private int tablePathDepth = -1;
        
        /// <summary>
        /// Maps each qualified prefix in cxm to the repeat path it was made for.
        /// </summary>
        private qpy<string, string> parentPaths = new qpy<string, string>();
        
        private qpy<string, string> renamedTables = new qpy<string, string>();
        
        /// <summary>
        /// Set once any name had '/' or '\' escaped in Z.
        /// </summary>
        private bool hasEscapedNames = false;
        
        public dGG(RSBContext ctx) : 
                base(ctx)
        {
        }
        
        /// <summary>
        /// Discards key columns from any earlier read. qualifyMode is reset unless dataModel is
        /// already 1, so v should be called before aM for PARENTTABLES to be kept; a later E call
        /// can still set it.
        /// </summary>
        public override void aM(pjk<string> repeatElements)
        {
            base.aM(repeatElements);
            if (repeatElements.dP() == 0)
            {
                this.t.Clear();
                collectAllRepeatPaths = true;
            }
            keyColumns.Clear();
            if (dataModel != 1)
            {
                qualifyMode = 0;
            }
        }
        
        /// <summary>
        /// Builds the list from keyColumns keys only while it is empty; once it has entries it is
        /// returned as is, and keys added to keyColumns later are not appended.
        /// </summary>
        public pjk<string> p()
        {
            if (keyColumnList == null)
            {
                keyColumnList = new pjk<string>();
            }
            if (keyColumnList.dP() == 0)
            {
                qoZ entries = keyColumns.x();
                while (entries.Pn())
                {
                    keyColumnList.Add((string)entries.Py());
                }
            }
            return keyColumnList;
        }
        
        public qpy<string, string> i()
        {
            return renamedKeyColumns;
        }
        
        public pjk<string> r()
        {
            return relationalKeyColumns;
        }
        
        public qpy<string, string> A()
        {
            return renamedTables;
        }
        
        public bool E()
        {
            return hasEscapedNames;
        }
        
        public void c(bool enabled)
        {
            pushKeyColumn = enabled;
        }
        
        /// <summary>
        /// The key column name keeps its "_id" default unless Hv.xz(name) is false.
        /// </summary>
        public void x(string name)
        {
            if (!Hv.xz(name))
            {
                keyColumnName = name;
            }
        }
        
        /// <summary>
        /// Only PARENTTABLES (any case) turns qualification on; every other value turns it off.
        /// </summary>
        public void E(string mode)
        {
            mode = mode.ToUpper();
            if (mode.Equals("PARENTTABLES"))
            {
                qualifyMode = 1;
            }
            else
            {
                qualifyMode = 0;
            }
        }
        
        public void D(string delimiter)
        {
            tableDelimiter = delimiter;
        }
        
        public void L(string name)
        {
            parentTableName = name;
        }
        
        /// <summary>
        /// A table name passed through L takes priority; otherwise one is made from the content
        /// type by passing the position just after its last '/' to qyo.D.
        /// </summary>
        public void Y(string contentType)
        {
            if (!Hv.xz(contentType) && Hv.xz(parentTableName))
            {
                string resource = dN.b(contentType);
                parentTableName = qyo.D(resource, resource.LastIndexOf('/') + 1);
            }
        }
        
        /// <summary>
        /// Matching is case-insensitive; an unknown model falls back to 0, the document model.
        /// </summary>
        public void v(string model)
        {
            model = model.ToUpper();
            if (model.Equals("RELATIONAL"))
            {
                dataModel = 2;
            }
            else if (model.Equals("FLATTENEDDOCUMENTS"))
            {
                dataModel = 1;
            }
            else
            {
                dataModel = 0;
            }
        }
        
        /// <summary>
        /// Options are a comma list read in order; OBJECTS and OBJECTSWITHVALUES cancel each other,
        /// so the later one wins, and unknown entries are ignored. Null leaves every flag off.
        /// </summary>
        public void i(string options)
        {
            flattenObjects = false;
            flattenObjectsWithValues = false;
            flattenArrays = false;
            if (options == null)
            {
                return;
            }
            string[] parts = Hv.DJ(options.ToUpper(), ",");
            for (int i = 0; i < parts.Length; i++)
            {
                string part = parts[i];
                if (part.Equals("OBJECTS"))
                {
                    flattenObjects = true;
                    flattenObjectsWithValues = false;
                }
                else if (part.Equals("OBJECTSWITHVALUES"))
                {
                    flattenObjectsWithValues = true;
                    flattenObjects = false;
                }
                else if (part.Equals("ARRAYS"))
                {
                    flattenArrays = true;
                }
            }
        }
        
        /// <summary>
        /// An empty name keeps "json" as the root table name used by qualification.
        /// </summary>
        public void J(string name)
        {
            if (Hv.xz(name))
            {
                rootName = "json";
            }
            else
            {
                rootName = name;
            }
        }
        
        public override void H(string value)
        {
            if (((dN)this).R != null)
            {
                return;
            }
            try
            {
                // When e.k() is 5, ajg is cleared instead of holding the value.
                if (base.e.k() == 5)
                {
                    ajg = null;
                }
                else
                {
                    ajg = value;
                }
                if (!aka.f())
                {
                    base.Q.CZ(value);
                }
            }
            catch (Exception ex)
            {
                ((dN)this).R = ex;
            }
        }
        
        /// <summary>
        /// Adds repeat paths, table qualification and key columns around the base token handling;
        /// any exception is kept in R and later tokens are skipped.
        /// </summary>
        public override void Z(string token)
        {
            if (((dN)this).R != null)
            {
                return;
            }
            try
            {
                // Names longer than one character have '\' and '/' replaced with "~bs~" and
                // "~fs~", so a key containing '/' is not read as an extra level in paths joined
                // with '/'.
                if (token.Length > 1)
                {
                    if (token.IndexOf('\\') >= 0)
                    {
                        token = Hv.iF(token, "\\", "~bs~");
                        hasEscapedNames = true;
                    }
                    if (token.IndexOf('/') >= 0)
                    {
                        token = Hv.iF(token, "/", "~fs~");
                        hasEscapedNames = true;
                    }
                }
                // In discovery mode the root "json" token registers "/json" as a repeat path.
                if (collectAllRepeatPaths && ajb == dN.e && token.Equals("json"))
                {
                    ajf.Y("/json");
                }
                else if (collectAllRepeatPaths && token.Equals("{"))
                {
                    // An object directly inside an array becomes a repeat path, except in the
                    // document model once ajf.r() already holds; this.H() is called first when
                    // ajf.r() is false.
                    int parentIndex = base.e.B() - 2;
                    if (base.e.k(parentIndex).Equals("["))
                    {
                        if (!(dataModel == 0 && ajf.r()))
                        {
                            if (!ajf.r())
                            {
                                this.H();
                            }
                            string path = ((di)this).W.ToString();
                            ajf.Y(path);
                            // When aka.f() is false, the new path is also passed to G.A and
                            // aka.B() is called.
                            if (!aka.f())
                            {
                                G.A(path);
                                aka.B();
                            }
                        }
                    }
                    else if (flattenObjects || flattenObjectsWithValues)
                    {
                        // With object flattening, an object that is not directly inside an array
                        // is also added as a repeat path, under the same document-model condition.
                        if (!(dataModel == 0 && ajf.r()))
                        {
                            if (!ajf.r())
                            {
                                this.H();
                            }
                            ajf.Y(((di)this).W.ToString());
                        }
                    }
                }
                // The rest of this method runs only after the base has handled the token, and only
                // when ajf.r() holds.
                base.Z(token);
                if (!ajf.r())
                {
                    return;
                }
                if (qualifyMode == 1)
                {
                    // A new qualified level starts only when the current path has the same length
                    // as ajf.x() and ajm and aka.f() hold.
                    if (ajm && aka.f() && ((di)this).W.PX() == ajf.x().Length)
                    {
                        string parentTable;
                        // At stack depth 2 the parent is the root name; deeper levels take their
                        // parent from jy.Y on the current path.
                        if (base.e.B() == 2)
                        {
                            parentTable = rootName;
                        }
                        else
                        {
                            parentTable = jy.Y(((di)this).W.ToString(), tableDelimiter, this.j);
                        }
                        // The table name is made unique against parentPaths before it is added to
                        // cxm, and the resulting prefix is recorded for the current repeat path.
                        string tableName = this.Y(parentPaths, renamedTables, parentTable + tableDelimiter, tableDelimiter);
                        this.s(tableName);
                        parentPaths.b(cxm.ToString(), ajf.x());
                    }
                }
                // A key column is added when the current path has the same length as ajf.x().
                if (pushKeyColumn && ajm && ((di)this).W.PX() == ajf.x().Length)
                {
                    this.AddKeyColumnForCurrentPath();
                }
            }
            catch (Exception ex)
            {
                ((dN)this).R = ex;
            }
        }
        
        public override void S(string token)
        {
            if (((dN)this).R != null)
            {
                return;
            }
            // With qualification, a "}" closing the current repeat path pops the last table level
            // from cxm.
            if (qualifyMode == 1)
            {
                if (ajf.r() && aka.f() && token.Equals("}") && ((di)this).W.ToString().Equals(ajf.x()))
                {
                    this.N();
                }
            }
            bool keyColumnPending = false;
            // Key column handling here only happens when Hv.xz(token) holds.
            if (pushKeyColumn && Hv.xz(token))
            {
                try
                {
                    if (ajf.r())
                    {
                        if (((di)this).W.PX() == ajf.x().Length)
                        {
                            this.AddKeyColumnForCurrentPath();
                        }
                    }
                    else
                    {
                        // When ajf.r() does not hold yet, the key column waits until base.S has
                        // handled the token.
                        keyColumnPending = true;
                    }
                }
                catch (Exception ex)
                {
                    ((dN)this).R = ex;
                }
            }
            base.S(token);
            // If base.S made ajf.r() hold, the deferred key column is added now for a path whose
            // length matches ajf.x().
            if (pushKeyColumn && keyColumnPending && ajf.r() && Hv.xz(token))
            {
                if (((di)this).W.PX() == ajf.x().Length)
                {
                    try
                    {
                        this.AddKeyColumnForCurrentPath();
                    }
                    catch (Exception ex)
                    {
                        ((dN)this).R = ex;
                    }
                }
            }
        }
        
        /// <summary>
        /// With qualification, values are stored under the current path and the cxm prefix, using
        /// ajg rather than value; without it, the base handles the value.
        /// </summary>
        protected internal override void aC(string value)
        {
            if (qualifyMode == 1)
            {
                if (ajf.r() && aka.f())
                {
                    ajf.J(((di)this).W.ToString(), cxm.ToString(), (string)null, ajg);
                }
            }
            else
            {
                base.aC(value);
            }
        }
        
        /// <summary>
        /// Same split as aC, for values given with an explicit path.
        /// </summary>
        protected internal override void al(string path, string value)
        {
            if (qualifyMode == 1)
            {
                ajf.J(path, cxm.ToString(), (string)null, value);
            }
            else
            {
                base.al(path, value);
            }
        }
        
        private void AddKeyColumnForCurrentPath()
        {
            if (!pushKeyColumn)
            {
                return;
            }
            this.AddKeyColumn(((di)this).W.ToString());
        }
        
        /// <summary>
        /// Adds key columns for a path in the relational or flattened model; the document model (0)
        /// adds none.
        /// </summary>
        private void AddKeyColumn(string path)
        {
            if (!pushKeyColumn)
            {
                return;
            }
            if (dataModel == 2)
            {
                if (!Hv.xz(parentTableName))
                {
                    // In the relational model, a parent key named parentTableName plus
                    // keyColumnName is added first; for example "orders" and "_id" give
                    // "orders_id".
                    string parentKey = parentTableName + keyColumnName;
                    if (!relationalKeyColumns.Contains(parentKey))
                    {
                        relationalKeyColumns.Add(parentKey);
                    }
                    ajf.O(path + "/" + parentKey, parentKey, (string)null);
                }
                // Every relational row also gets its own key column under the plain key name;
                // keyColumns keeps only the first path that used it.
                ajf.O(path + "/" + keyColumnName, keyColumnName, (string)null);
                if (!keyColumns.ContainsKey(keyColumnName))
                {
                    keyColumns.b(keyColumnName, path);
                }
            }
            else if (dataModel == 1)
            {
                string columnName;
                // With qualification the name is the cxm prefix plus the key name; otherwise jy.Y
                // builds a table name from the path, joined by tableDelimiter. If jy.Y gives
                // "orders" and the delimiter is ":", the name is "orders:_id".
                if (qualifyMode == 1)
                {
                    columnName = cxm.ToString() + keyColumnName;
                }
                else
                {
                    columnName = jy.Y(path, tableDelimiter, this.j) + tableDelimiter + keyColumnName;
                }
                // A name not yet used is recorded for this path.
                if (!keyColumns.ContainsKey(columnName))
                {
                    keyColumns.b(columnName, path);
                }
                else if (this.j && path.EndsWith(dN.T))
                {
                    // A clash with j set on a path ending in dN.T is replaced by a name built
                    // through jy.k, which overwrites the stored path.
                    if (qualifyMode == 1)
                    {
                        columnName = cxm.ToString() + keyColumnName;
                    }
                    else
                    {
                        columnName = jy.k(path, tableDelimiter, this.j, true) + tableDelimiter + keyColumnName;
                    }
                    keyColumns.b(columnName, path);
                }
                else
                {
                    // Other clashes are resolved by Y, joining with "_", which may rename the
                    // earlier column too.
                    columnName = this.Y(keyColumns, renamedKeyColumns, columnName, "_");
                    keyColumns.b(columnName, path);
                }
                // The key column value slot is registered under path + "/" + the key name, with
                // the final column name.
                ajf.O(path + "/" + keyColumnName, columnName, (string)null);
            }
        }
        
        /// <summary>
        /// Makes name unique in existing. While it belongs to a different path than ajf.x(), both
        /// the earlier holder and the new name are prefixed with an ancestor segment one level
        /// further up, so each pass adds one delimiter; renames records the earlier holder's old
        /// and new names.
        /// </summary>
        protected internal string Y(qpy<string, string> existing, qpy<string, string> renames, string name, string delimiter)
        {
            string result = name;
            while (existing.ContainsKey(result) && !existing.D(result).Equals(ajf.x()))
            {
                // depth counts delimiter occurrences after position 0; "orders:_id" with ":" gives
                // 1, while a name starting with the delimiter gives 0.
                int depth = 0;
                int index = result.IndexOf(delimiter);
                while (index > 0)
                {
                    depth = depth + 1;
                    index = result.IndexOf(delimiter, index + 1);
                }
                string existingPath = existing.D(result);
                string renamed = jy.Y(jy.A(existingPath, depth), delimiter, this.j) + delimiter + result;
                // The earlier entry is moved to its new name so that name stops clashing and the
                // loop can test the new result.
                existing.A(result);
                existing.b(renamed, existingPath);
                renames.b(result, renamed);
                // The new name is built the same way from the current path W, so both columns end
                // up with parent-qualified names.
                result = jy.Y(jy.A(((di)this).W.ToString(), depth), delimiter, this.j) + delimiter + result;
            }
            return result;
        }
        
        /// <summary>
        /// Opens one table level: the cxm.PX() mark is saved so N can restore cxm to its state
        /// before tableName was appended.
        /// </summary>
        protected internal void s(string tableName)
        {
            tablePathDepth = tablePathDepth + 1;
            tablePathMarks[tablePathDepth] = cxm.PX();
            cxm.CZ(tableName);
        }
        
        /// <summary>
        /// Closes the innermost level by passing its saved mark to cxm.c; with no open level it
        /// does nothing.
        /// </summary>
        protected internal void N()
        {
            if (tablePathDepth == -1)
            {
                return;
            }
            cxm.c(tablePathMarks[tablePathDepth]);
            tablePathDepth = tablePathDepth - 1;
        }
    }
    
    /// <summary>
    /// Path collector: instead of values it emits one row per repeat path found, each row holding
    /// just that path under "repeatelement".
    /// </summary>
    internal class dGl : di
    {
        private bool flattenObjects = false;
        
        private bool flattenObjectsWithValues = false;
        
        private bool flattenArrays = false;
        
        /// <summary>
        /// Key index for the emitted rows, with the single column "repeatelement" at position 0.
        /// </summary>
        private qyj keyIndex = new qyj();
        
        /// <summary>
        /// Last path emitted by S, so consecutive repeats of the same path are emitted once.
        /// </summary>
        private string lastPath = "";
        
        public dGl(RSBContext ctx) : 
                base(ctx)
        {
        }
        
        /// <summary>
        /// Always clears t, whatever repeat elements are passed, and rebuilds the one-column key
        /// index.
        /// </summary>
        public override void aM(pjk<string> repeatElements)
        {
            base.aM(repeatElements);
            this.t.Clear();
            keyIndex = new qyj();
            keyIndex.q("repeatelement", 0);
        }
        
        /// <summary>
        /// Same option rules as dGG.i: the later of OBJECTS and OBJECTSWITHVALUES wins, ARRAYS is
        /// independent, and null turns all off.
        /// </summary>
        public void v(string options)
        {
            flattenObjects = false;
            flattenObjectsWithValues = false;
            flattenArrays = false;
            if (options == null)
            {
                return;
            }
            string[] parts = Hv.DJ(options.ToUpper(), ",");
            for (int i = 0; i < parts.Length; i++)
            {
                string part = parts[i];
                if (part.Equals("OBJECTS"))
                {
                    flattenObjects = true;
                    flattenObjectsWithValues = false;
                }
                else if (part.Equals("OBJECTSWITHVALUES"))
                {
                    flattenObjectsWithValues = true;
                    flattenObjects = false;
                }
                else if (part.Equals("ARRAYS"))
                {
                    flattenArrays = true;
                }
            }
        }
        
        /// <summary>
        /// Values are ignored; only paths are emitted.
        /// </summary>
        public override void H(string value)
        {
        }
        
        public override void Z(string token)
        {
            if (((dN)this).R != null)
            {
                return;
            }
            try
            {
                base.Z(token);
                // After the base handles the token, the root path is emitted when ajb is dN.e and
                // e.B() is 1.
                if (ajb == dN.e && e.B() == 1)
                {
                    this.PushCurrentPath();
                }
                else if (ajm)
                {
                    // With ajm, an object whose entry at e.B() - 2 is "[" is emitted, and with
                    // OBJECTS flattening every other object is emitted too.
                    int parentIndex = e.B() - 2;
                    if (e.k(parentIndex).Equals("["))
                    {
                        this.PushCurrentPath();
                    }
                    else if (flattenObjects)
                    {
                        this.PushCurrentPath();
                    }
                }
                else if (M && flattenArrays)
                {
                    // With ARRAYS flattening, the path is emitted when M holds.
                    this.PushCurrentPath();
                }
            }
            catch (Exception ex)
            {
                ((dN)this).R = ex;
            }
        }
        
        public override void S(string token)
        {
            if (((dN)this).R != null)
            {
                return;
            }
            try
            {
                base.S(token);
                // With OBJECTSWITHVALUES, a path is emitted when the entry at e.B() - 2 is "[" or
                // "{"; lastPath stops the same path being emitted twice in a row, but not again
                // later.
                if (flattenObjectsWithValues && e.k() > 1)
                {
                    int parentIndex = e.B() - 2;
                    if (parentIndex >= 0 && (e.k(parentIndex).Equals("[") || e.k(parentIndex).Equals("{")))
                    {
                        string path = W.ToString();
                        if (!lastPath.Equals(path))
                        {
                            this.PushPath(path);
                        }
                        lastPath = path;
                    }
                }
            }
            catch (Exception ex)
            {
                ((dN)this).R = ex;
            }
        }
        
        /// <summary>
        /// Values are ignored here as well.
        /// </summary>
        protected internal override void aC(string value)
        {
        }
        
        private void PushCurrentPath()
        {
            this.PushPath(W.ToString());
        }
        
        /// <summary>
        /// Emits one single-value row holding the path. When P is null the row is pushed directly;
        /// otherwise it is handed to P.aj, which takes care of the push.
        /// </summary>
        private void PushPath(string path)
        {
            qot values = new qot();
            values.Add(path);
            RSBItem item = ajk.GetOutputItem();
            item.UseVectorItem(true);
            item.SetValues(values);
            item.SetKeyIndex(keyIndex);
            if (P == null)
            {
                ajk.PushItem();
            }
            else
            {
                P.aj(ajk);
            }
        }
    }
}
