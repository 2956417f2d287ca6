/*
 * Sets up and drives the reading of OData responses in JSON or XML/Atom form. CRl takes its
 * options from a settings object when it is built and creates path tables for an XML reader and
 * for one JSON reader: a push reader (CRs) when a pushOnNavigation value is set, otherwise a thD
 * reader. ae picks the format from the content type, ap or Iy pass the body in chunks, and lU
 * finishes the readers, rethrows the first stored error and writes paging state. XX adds response
 * headers and cookies as extra values. CjW carries column metadata, Cjz lists error locations, and
 * CRt translates error messages.
 */
using System;

namespace cao220y
{
    /// <summary>
    /// Holds a byte array, a string and a tCR response object; all three stay null until a caller
    /// assigns them.
    /// </summary>
    internal sealed class CjQ
    {
        internal byte[] I = null;
        internal string q = null;
        internal tCR Y = null;

        public CjQ()
        {
        }
    }

    /// <summary>
    /// Column description built from a DQi column or copied field by field with P. String fields
    /// start as empty strings, except I, which starts as null.
    /// </summary>
    internal class CjW
    {
        public string fih = "";
        public string R = "";
        /// <summary>
        /// H and y start at -1. The DQi constructor never sets them, so only P or direct assignment
        /// changes them.
        /// </summary>
        public int H = -1;
        public int y = -1;
        /// <summary>
        /// Starts at -99 and is replaced by column.q() in the DQi constructor.
        /// </summary>
        public int v = -99;
        public string n = "";
        public string I = null;
        public string c = "";
        public string Y = "";
        public string j = "";
        public string f = "";
        public string t = "";
        public string D = "";
        public string u = "";
        public string e = "";
        public string A = "";
        public string fii = "";
        public string k = "";
        public string h = "";
        public string q = "";
        public string g = "";
        /// <summary>
        /// Only P reads C; neither constructor sets it, so it stays null unless a caller assigns
        /// it.
        /// </summary>
        public szi<CjE> C = null;
        public bool fij = false;
        public bool p = false;
        public bool s = false;
        public bool J = false;
        public bool fik = false;
        /// <summary>
        /// x, K, fio and o start true and the rest of the flags start false. Of these four, only x
        /// is overwritten by the DQi constructor (from column.nb()).
        /// </summary>
        public bool x = true;
        public bool l = false;
        public bool m = false;
        public bool fil = false;
        public bool fim = false;
        public bool fin = false;
        public bool K = true;
        public bool fio = true;
        public bool o = true;
        /// <summary>
        /// Neither constructor nor P sets fip or L.
        /// </summary>
        public sxa<string, string> fip = null;
        public sxa<string, CjW> L = null;

        public CjW()
        {
        }

        /// <summary>
        /// Each field comes either from a DQi method or from a named attribute read through
        /// column.cl. The flags H, y, Y, e, A, u, g, C, K, fio, o, fil and fin keep their field
        /// defaults.
        /// </summary>
        public CjW(DQi column)
        {
            fih = column.P();
            // Concatenating with an empty string turns whatever column.E() returns into a string.
            this.R = "" + column.E();
            c = column.cl("other:entityname");
            v = column.q();
            this.n = column.cl("other:internaldatatype");
            I = column.nK();
            j = column.cl("other:internalcolumnname");
            t = column.cl("other:navigationentityset");
            this.D = column.cl("other:navgationreftable");
            f = column.cl("other:naviscollection");
            fii = column.cl("other:parententityset");
            k = column.nd();
            h = column.cl("other:schemanamespace");
            q = column.g();
            // Text attributes such as isenumeration are turned into flags by tEv.Au with false as
            // the second argument. The same call pattern is used for internalkey, isnavigation,
            // iscollection, required and ispseudocolumn below.
            fik = tEv.Au(column.cl("other:isenumeration"), false);
            this.s = column.nc();
            x = column.nb();
            fij = tEv.Au(column.cl("other:internalkey"), false);
            this.p = column.ng();
            l = tEv.Au(column.cl("other:isnavigation"), false);
            J = tEv.Au(column.cl("other:iscollection"), false);
            m = tEv.Au(column.cl("required"), false);
            fim = tEv.Au(column.cl("ispseudocolumn"), false);
        }

        /// <summary>
        /// Copies this column's values into target. fil, fin, fip and L are not assigned, so target
        /// keeps its own values for them.
        /// </summary>
        public void P(CjW target)
        {
            target.fih = fih;
            target.R = this.R;
            target.y = y;
            target.H = H;
            target.c = c;
            target.Y = Y;
            target.v = v;
            target.n = this.n;
            target.I = I;
            target.j = j;
            target.t = t;
            target.D = this.D;
            target.f = f;
            target.e = e;
            target.A = A;
            target.fii = fii;
            target.k = k;
            target.h = h;
            target.q = q;
            target.g = g;
            target.fik = fik;
            // C is assigned directly, so target ends up referring to the same C object as this
            // instance.
            target.C = C;
            target.s = this.s;
            target.x = x;
            target.fij = fij;
            target.p = this.p;
            target.l = l;
            target.J = J;
            target.m = m;
            target.fim = fim;
            target.o = o;
            target.fio = fio;
            target.K = K;
            target.u = this.u;
        }
    }

    /// <summary>
    /// Static tables of paths where an error response may hold its message (M) or its code (Q).
    /// JSON paths start with /json, and XML paths start with /error, /entry or /feed.
    /// </summary>
    internal class Cjz
    {
        public static string[] M;
        public static string[] Q;

        public Cjz()
        {
        }

        /// <summary>
        /// Fills M and Q once, before any use of the class. The order inside each array is the
        /// order the paths are listed in.
        /// </summary>
        static Cjz()
        {
            string[] paths = new string[14];
            // Entries 0 to 7 cover JSON bodies, both the odata.error and error wrappers. Entries 8
            // to 13 cover XML error, entry and feed documents.
            paths[0] = "/json/odata.error/message/value";
            paths[1] = "/json/odata.error/innererror/value";
            paths[2] = "/json/odata.error/innererror/message";
            paths[3] = "/json/error/message";
            paths[4] = "/json/error/innererror/internalexception/message";
            paths[5] = "/json/error/innererror/value";
            paths[6] = "/json/error/innererror/message";
            paths[7] = "/json/error/message/value";
            paths[8] = "/error/message";
            paths[9] = "/error/innererror/message";
            paths[10] = "/entry/content/properties/error/message";
            paths[11] = "/entry/content/properties/error/innererror/message";
            paths[12] = "/feed/error/message";
            paths[13] = "/feed/error/innererror/message";
            M = paths;
            paths = new string[6];
            // Code locations follow the same split: entries 0 to 2 are JSON and entries 3 to 5 are
            // XML.
            paths[0] = "/json/odata.error/code";
            paths[1] = "/json/error/code";
            paths[2] = "/json/error/error_code";
            paths[3] = "/error/code";
            paths[4] = "/error/innererror/code";
            paths[5] = "/error/error_code";
            Q = paths;
        }
    }

    /// <summary>
    /// Receives an OData response body and sends it to the JSON or XML reader chosen by base.B. It
    /// registers itself with those readers as their receiver.
    /// </summary>
    internal class CRl : CjG, Cjv, tpu, tpE, tpx
    {
        /// <summary>
        /// Set by aI. XX uses it as the value of the fullurl column.
        /// </summary>
        private string requestUrl;
        private readonly tpm errorParser;
        /// <summary>
        /// The first exception raised while feeding data. Once it is set, ap and Iy drop all
        /// further input, and lU rethrows it.
        /// </summary>
        private Exception error = null;
        public bool I = true;
        public bool J = false;
        public string C = "";
        public string p = "";
        private string parentType = "EntitySet";
        private string navigationType = "Collection";
        private bool useIdUrl = false;
        private bool reportHeaders = false;
        /// <summary>
        /// Filled in the constructor from every settings key returned for "parentid:*".
        /// </summary>
        private sxa<string, string> parentIds = new sxa<string, string>();
        /// <summary>
        /// Created only when p (pushOnNavigation) is non-empty at InitJson time; otherwise
        /// jsonParser is created instead.
        /// </summary>
        private CRs pushParser = null;
        private tCR response = null;
        private thD jsonParser = null;
        /// <summary>
        /// Always created by InitXml in the constructor, so methods use it without a null check.
        /// </summary>
        private CRj xmlParser = null;

        /// <summary>
        /// Order matters here. X, the format, C, p, parentType and navigationType must all be set
        /// before InitJson and InitXml run, because both read them to build their path tables.
        /// </summary>
        public CRl(sns settings)
        {
            X = settings;
            Z(settings.UV("odataversion"));
            useIdUrl = tEv.Au(X.UV("useidurl"), useIdUrl);
            // The prefix "parentid:" is nine characters long, and 9 is passed to Clm.F together
            // with each key.
            string[] parentIdKeys = settings.ma().Un("parentid:*");
            bool isEmpty;
            foreach (string key in parentIdKeys)
            {
                parentIds.W(Clm.F(key, 9), settings.UV(key));
            }
            isEmpty = tEv.Un(X.UV("format"));
            if (!isEmpty)
            {
                // The format option is upper-cased so it can be compared with "JSON" and "XML" in
                // ap and Iy. ae replaces it once the content type is known.
                base.B = X.UV("format").ToUpper();
            }
            isEmpty = tEv.Un(X.UV("collectionformat"));
            if (!isEmpty)
            {
                // The collection format is lower-cased. ae fills it with "json" or "xml" only
                // while it is still empty.
                C = X.UV("collectionformat").ToLower();
            }
            isEmpty = tEv.Un(X.UV("pushOnNavigation"));
            if (!isEmpty)
            {
                this.p = X.UV("pushOnNavigation");
            }
            isEmpty = tEv.Un(X.UV("parentType"));
            if (!isEmpty)
            {
                this.parentType = X.UV("parentType");
            }
            isEmpty = tEv.Un(X.UV("navigationType"));
            if (!isEmpty)
            {
                navigationType = X.UV("navigationType");
            }
            // A settings object stored under CustomErrorParser is used in place of a new tpm built
            // from the settings.
            errorParser = settings.Us("CustomErrorParser") != null ? (tpm)settings.Us("CustomErrorParser") : new tpm(settings);
            // InitJson runs before InitXml and rewrites parentType, changing NavigationCollection
            // to EntitySet and NavigationEntity to Singleton. InitXml therefore sees the rewritten
            // value.
            this.InitJson(settings);
            InitXml(settings);
        }

        public void aI(string value)
        {
            requestUrl = value;
        }

        public void ad(bool value)
        {
            reportHeaders = value;
        }

        /// <summary>
        /// The response stored here is read by XX when reportHeaders is set, so it must be supplied
        /// before such a call.
        /// </summary>
        public void aX(tCR value)
        {
            this.response = value;
        }

        /// <summary>
        /// After Z receives the new value, InitJson runs again with the stored settings X. This
        /// reuses an existing pushParser, or replaces jsonParser with a new one.
        /// </summary>
        public void aQ(string value)
        {
            Z(value);
            this.InitJson(X);
        }

        /// <summary>
        /// Passes the same value to every reader that exists. xmlParser always exists; the push
        /// reader and the JSON reader exist only in their own mode.
        /// </summary>
        public void @as(string value)
        {
            xmlParser.g(value);
            if (pushParser != null)
            {
                pushParser.N(value);
            }
            if (jsonParser != null)
            {
                ((tpQ)jsonParser).v(value);
            }
        }

        /// <summary>
        /// Example: "application/json;odata=verbose" sets B to "JSON" and, if C is empty, C to
        /// "json". "application/atom+xml" gives "XML". The json check ignores case, while the xml
        /// and atom checks are case-sensitive.
        /// </summary>
        public void ae(string contentType)
        {
            if (!tEv.Un(contentType) && contentType.ToLower().Contains("json"))
            {
                base.B = "JSON";
                if (C.Equals(""))
                {
                    C = "json";
                }
            }
            else if (!tEv.Un(contentType) && (contentType.Contains("xml") || contentType.Contains("atom")))
            {
                base.B = "XML";
                if (C.Equals(""))
                {
                    C = "xml";
                }
            }
            else
            {
                // Any other content type is stored as given. The next ap or Iy call then records
                // an invalid-markup error.
                base.B = contentType;
            }
        }

        /// <summary>
        /// Feeds one chunk of text. The collection format C is passed to the push or XML reader
        /// before every chunk. Exceptions are caught and kept in error for lU to rethrow, so
        /// parsing does not stop the caller mid-stream.
        /// </summary>
        public void ap(string text)
        {
            if (error == null)
            {
                try
                {
                    if (base.B.Equals("JSON"))
                    {
                        if (pushParser != null)
                        {
                            pushParser.Bj(C);
                            pushParser.B(text);
                        }
                        else
                        {
                            jsonParser.B(text);
                        }
                    }
                    else if (base.B.Equals("XML"))
                    {
                        xmlParser.k(C);
                        xmlParser.o(text);
                    }
                    else
                    {
                        // A null B makes the Equals call above throw inside the try, so that case
                        // also ends in error.
                        error = thm.M("500", "Invalid markup. Expected xml or json, but instead found [{0}].", base.B);
                    }
                }
                catch (Exception e)
                {
                    error = e;
                }
            }
        }

        /// <summary>
        /// Same routing as ap, but for a slice of a char buffer given by offset and count.
        /// </summary>
        public void Iy(char[] buffer, int offset, int count)
        {
            if (error == null)
            {
                try
                {
                    if (base.B.Equals("JSON"))
                    {
                        if (pushParser != null)
                        {
                            pushParser.Bj(C);
                            pushParser.Y(buffer, offset, count);
                        }
                        else
                        {
                            jsonParser.S(buffer, offset, count);
                        }
                    }
                    else if (base.B.Equals("XML"))
                    {
                        xmlParser.k(C);
                        xmlParser.C(buffer, offset, count);
                    }
                    else
                    {
                        error = thm.M("500", "Invalid markup. Expected xml or json, but instead found [{0}].", base.B);
                    }
                }
                catch (Exception e)
                {
                    error = e;
                }
            }
        }

        /// <summary>
        /// Ends parsing. An error from errorParser.W() is thrown first, then any error stored by ap
        /// or Iy. Every reader that exists is then finished, even one that received no data.
        /// </summary>
        public void lU()
        {
            if (errorParser != null && errorParser.W() != null)
            {
                throw errorParser.W();
            }
            if (error != null)
            {
                throw error;
            }
            if (pushParser != null)
            {
                pushParser.g();
                // When pushParser.a is 0, paging state goes to meta:keeppaging: pushParser.v if it
                // is not empty, otherwise "cdataoffset" when pushParser.u() holds and a top
                // setting is present. X.af() is called after each write.
                if (pushParser.a == 0)
                {
                    if (!tEv.Un(pushParser.v))
                    {
                        X.sV("meta:keeppaging", pushParser.v);
                        X.af();
                    }
                    else if (pushParser.u() && !tEv.Un(X.UV("top")))
                    {
                        X.sV("meta:keeppaging", "cdataoffset");
                        X.af();
                    }
                }
            }
            if (jsonParser != null)
            {
                jsonParser.k();
            }
            if (xmlParser != null)
            {
                xmlParser.W();
                // For XML, paging is kept only when xmlParser.x is 0 and xmlParser.F gives false
                // from tEv.Un.
                if (xmlParser.x == 0 && !tEv.Un(xmlParser.F))
                {
                    X.sV("meta:keeppaging", xmlParser.F);
                    X.af();
                }
            }
        }

        public void lt()
        {
            lU();
        }

        private void AddIdPaths(szW elementMap, string path)
        {
            elementMap.S(path + "/__metadata/uri", "id");
            elementMap.S(path + "/__metadata/id", "id");
            elementMap.S(path + "/[@odata.id]", "id");
        }

        private void AddEtagPaths(szW elementMap, string path)
        {
            elementMap.S(path + "/__metadata/etag", "entry:entry_etag");
            elementMap.S(path + "/[@odata.etag]", "entry:entry_etag");
        }

        /// <summary>
        /// Uses subRepeatPaths when it has any entries, otherwise repeatPaths. For each path it
        /// adds etag mappings, id mappings when useIdUrl is set, and one aggregate per collection
        /// name. Example: path "/json/value" with collection "Tags" maps "/json/value/Tags" to
        /// "Tags".
        /// </summary>
        private void AddEntryPaths(szW elementMap, Dji<string> repeatPaths, Dji<string> subRepeatPaths, szW aggregateMap, string[] collections)
        {
            Dji<string> paths = subRepeatPaths.KO() > 0 ? subRepeatPaths : repeatPaths;
            Cll<string> enumerator = paths.v();
            try
            {
                while (enumerator.MoveNext())
                {
                    string path = enumerator.Current;
                    AddEtagPaths(elementMap, path);
                    if (useIdUrl)
                    {
                        AddIdPaths(elementMap, path);
                    }
                    if (collections != null)
                    {
                        foreach (string collection in collections)
                        {
                            aggregateMap.S(path + "/" + collection, collection);
                        }
                    }
                }
            }
            finally
            {
                // The enumerator is disposed even if a mapping call throws.
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }
        }

        /// <summary>
        /// XML variant that adds only aggregates under the Atom properties element. Example:
        /// "/feed/entry" with "Tags" maps "/feed/entry/content/properties/Tags" to "Tags".
        /// </summary>
        private void AddCollectionPaths(Dji<string> repeatPaths, Dji<string> subRepeatPaths, szW aggregateMap, string[] collections)
        {
            Dji<string> paths = subRepeatPaths.KO() > 0 ? subRepeatPaths : repeatPaths;
            Cll<string> enumerator = paths.v();
            try
            {
                while (enumerator.MoveNext())
                {
                    string path = enumerator.Current;
                    if (collections != null)
                    {
                        foreach (string collection in collections)
                        {
                            aggregateMap.S(path + "/content/properties/" + collection, collection);
                        }
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }
        }

        /// <summary>
        /// Builds the JSON path tables. Paths start at /json. The verbose form nests results under
        /// /json/d/results, and the newer form places them under /json/value.
        /// </summary>
        private void InitJson(sns settings)
        {
            string[] collections = null;
            if (!tEv.Un(settings.UV("collections")))
            {
                // Collection names come from the collections setting after it is passed through
                // tEv.cG.
                collections = tEv.cG(settings.UV("collections"), true);
            }
            szW elementMap = new szW();
            szW aggregateMap = new szW();
            Dji<string> repeatPaths = new Dji<string>();
            Dji<string> subRepeatPaths = new Dji<string>();
            // These renames are kept in the field, so later code in this class, including InitXml,
            // sees only EntitySet or Singleton for these two values.
            if (this.parentType.Equals("NavigationCollection"))
            {
                this.parentType = "EntitySet";
            }
            else if (this.parentType.Equals("NavigationEntity"))
            {
                this.parentType = "Singleton";
            }
            string resultsPath = "/json/d/results/";
            // When fie is 1 the results path drops the results segment, so verbose entries are
            // read straight from /json/d/.
            if (fie == 1d)
            {
                resultsPath = "/json/d/";
            }
            string entityName = "";
            if (!tEv.Un(settings.UV("xpathentityname")))
            {
                entityName = settings.UV("xpathentityname");
            }
            // Extra sub-repeat paths from the subrepeatXPaths setting list are added first. Once
            // that list has entries, AddEntryPaths uses it instead of the repeat paths.
            int subRepeatCount = X.Uw("subrepeatXPaths");
            for (int i = 0; i < subRepeatCount; i++)
            {
                subRepeatPaths.Add(X.sw("subrepeatXPaths", i));
            }
            // With pushOnNavigation set, entries of the navigation property p are read as sub-rows
            // of each parent entry by the push reader.
            if (!tEv.Un(this.p))
            {
                if (pushParser == null)
                {
                    pushParser = new CRs(settings);
                }
                pushParser.v(tpk.crr);
                pushParser.Bj(!tEv.Un(C) ? C : "json");
                pushParser.BU(tEv.Au(settings.UV("prettyprintaggregates"), true));
                pushParser.Bk(false);
                pushParser.o(this);
                pushParser.q((tph)errorParser);
                if (tEv.Un(this.p))
                {
                    if (this.parentType.Equals("EntitySet"))
                    {
                        repeatPaths.Add(Clm.R(resultsPath, 0, resultsPath.Length - 1));
                        repeatPaths.Add("/json/value" + entityName);
                    }
                    else
                    {
                        repeatPaths.Add(Clm.R(resultsPath, 0, resultsPath.Length - 1));
                        repeatPaths.Add("/json" + entityName);
                    }
                    AddEntryPaths(elementMap, repeatPaths, subRepeatPaths, aggregateMap, collections);
                }
                else if (fie >= 4d)
                {
                    if (this.parentType.Equals("EntitySet"))
                    {
                        repeatPaths.Add("/json/value");
                        subRepeatPaths.Add("/json/value/" + this.p);
                    }
                    else
                    {
                        repeatPaths.Add("/json");
                        subRepeatPaths.Add("/json/" + this.p);
                    }
                    if (useIdUrl)
                    {
                        AddEntryPaths(elementMap, repeatPaths, subRepeatPaths, aggregateMap, collections);
                    }
                    AddEntryPaths(elementMap, repeatPaths, subRepeatPaths, aggregateMap, collections);
                }
                else
                {
                    // Older versions. For an EntitySet with a collection navigation and p
                    // "Orders", the sub-repeat paths are "/json/d/results/Orders/results" and
                    // "/json/value/Orders".
                    if (this.parentType.Equals("EntitySet"))
                    {
                        if (navigationType.Equals("Collection"))
                        {
                            repeatPaths.Add(resultsPath);
                            subRepeatPaths.Add(resultsPath + this.p + "/results");
                        }
                        else
                        {
                            repeatPaths.Add(resultsPath);
                            subRepeatPaths.Add(resultsPath + this.p);
                        }
                        repeatPaths.Add("/json/value/");
                        subRepeatPaths.Add("/json/value/" + this.p);
                    }
                    else
                    {
                        repeatPaths.Add("/json/" + this.p);
                        for (int i = 0; i < settings.Uw("elementmap:path"); i++)
                        {
                            elementMap.S("/json/" + settings.sw("elementmap:path", i), settings.sw("elementmap:name", i));
                        }
                        // This call runs while the sub-repeat list may still be empty. In that
                        // case etag and aggregate paths are built from "/json/<p>"; the call below
                        // then uses the /json/d sub-repeat path.
                        AddEntryPaths(elementMap, repeatPaths, subRepeatPaths, aggregateMap, collections);
                        if (navigationType.Equals("Collection"))
                        {
                            repeatPaths.Add("/json/d/");
                            subRepeatPaths.Add("/json/d/" + this.p + "/results");
                        }
                        else
                        {
                            repeatPaths.Add("/json/d/");
                            subRepeatPaths.Add("/json/d/" + this.p);
                        }
                    }
                    AddEntryPaths(elementMap, repeatPaths, subRepeatPaths, aggregateMap, collections);
                }
                // Counts may appear as verbose __count or as the odata.count annotation with or
                // without the @ prefix.
                elementMap.S("/json/d/[@odata.etag]", "entry_etag");
                elementMap.S("/json/d/__count", "odata:count");
                elementMap.S("/json/[odata.count]", "odata:count");
                elementMap.S("/json/[@odata.count]", "odata:count");
                pushParser.M(subRepeatPaths);
                pushParser.Bx(aggregateMap);
                pushParser.x(true);
                pushParser.Bq(false);
                // The tables must be handed over after all paths above are added, because the
                // sub-repeat paths, aggregates and element map are set on the reader at this
                // point.
                pushParser.R(elementMap, repeatPaths, true);
            }
            else
            {
                jsonParser = new thD(settings);
                jsonParser.u(tpW.cux);
                jsonParser.W(tEv.Au(settings.UV("prettyprintaggregates"), true));
                jsonParser.v(this);
                jsonParser.E('_');
                jsonParser.C(errorParser);
                // Paths given in setcustompaths replace the default repeat paths completely.
                if (settings.Uw("setcustompaths") > 0)
                {
                    for (int i = 0; i < settings.Uw("setcustompaths"); i++)
                    {
                        repeatPaths.Add(settings.sw("setcustompaths", i));
                    }
                }
                else if (this.parentType.Equals("EntitySet") && !"id".Equals(settings.UV("urltype")))
                {
                    repeatPaths.Add("/json/d/results" + entityName);
                    repeatPaths.Add("/json/value" + entityName);
                    AddRenamePaths(settings, "/json/d/results/", elementMap);
                    AddRenamePaths(settings, "/json/value/", elementMap);
                }
                else
                {
                    repeatPaths.Add("/json/d" + entityName);
                    repeatPaths.Add("/json" + entityName);
                    AddRenamePaths(settings, "/json/d/", elementMap);
                    AddRenamePaths(settings, "/json/", elementMap);
                }
                AddEntryPaths(elementMap, repeatPaths, subRepeatPaths, aggregateMap, collections);
                elementMap.S("/json/d/[@odata.etag]", "entry_etag");
                // The next-page link, in either verbose __next or the odata.nextLink forms, is
                // mapped to meta:nextpage.
                elementMap.S("/json/d/__next", "meta:nextpage");
                elementMap.S("/json/[odata.nextLink]", "meta:nextpage");
                elementMap.S("/json/[@odata.nextLink]", "meta:nextpage");
                elementMap.S("/json/d/__count", "odata:count");
                elementMap.S("/json/[odata.count]", "odata:count");
                elementMap.S("/json/[@odata.count]", "odata:count");
                // Each aggregate is also added to the element map, once under its path and once
                // under the key tEv.tB builds from the path with "_" and "/".
                for (szy keys = aggregateMap.J(); keys.aU();)
                {
                    string path = (string)keys.at();
                    string name = (string)aggregateMap.W(path);
                    elementMap.S(path, name);
                    elementMap.S(tEv.tB(path, "_", "/"), name);
                }
                for (int i = 0; i < settings.Uw("elementmap:path"); i++)
                {
                    // In JSON mode, user element-map paths are prefixed with "/json/", and the
                    // loop count is taken from elementmap:path.
                    elementMap.S("/json/" + settings.sw("elementmap:path", i), settings.sw("elementmap:name", i));
                }
                // A separate map for repeat-element names is built and passed only when
                // setrepeatnameelementmap is true.
                if (tEv.Au(X.UV("setrepeatnameelementmap"), false))
                {
                    szW repeatNameMap = new szW();
                    for (int i = 0; i < settings.Uw("repeatnameelementmap:path"); i++)
                    {
                        repeatNameMap.S("/json/" + settings.sw("repeatnameelementmap:path", i), settings.sw("repeatnameelementmap:name", i));
                    }
                    jsonParser.x(repeatNameMap);
                }
                jsonParser.Xb(elementMap);
                jsonParser.XQ(repeatPaths);
            }
        }

        /// <summary>
        /// Pairs the i-th renamepath with the i-th rename entry under prefix. The count comes from
        /// renamepath alone.
        /// </summary>
        private static void AddRenamePaths(sns settings, string prefix, szW elementMap)
        {
            if (settings.Uw("renamepath") > 0)
            {
                for (int i = 0; i < settings.Uw("renamepath"); i++)
                {
                    elementMap.S(prefix + settings.sw("renamepath", i), settings.sw("rename", i));
                }
            }
        }

        /// <summary>
        /// Builds the XML/Atom tables. The order is: an explicit repeatpath setting, then inline
        /// navigation paths when p is set, then feed and entry defaults based on parentType.
        /// </summary>
        private void InitXml(sns settings)
        {
            xmlParser = new CRj(settings);
            xmlParser.k(!tEv.Un(C) ? C : "xml");
            xmlParser.Y(true);
            xmlParser.D(false);
            xmlParser.u((tpu)this);
            xmlParser.i(tEv.Au(settings.UV("setIndexParentNodes"), false));
            string[] collections = null;
            if (!tEv.Un(settings.UV("collections")))
            {
                collections = tEv.cG(settings.UV("collections"), true);
            }
            szW elementMap = new szW();
            szW aggregateMap = new szW();
            Dji<string> repeatPaths = new Dji<string>();
            Dji<string> subRepeatPaths = new Dji<string>();
            // Feed link rel and href attributes are always mapped to their own columns.
            elementMap.S("/feed/link@rel", "link_rel");
            elementMap.S("/feed/link@href", "link_href");
            if (!tEv.Un(settings.UV("repeatpath")))
            {
                repeatPaths.Add(settings.UV("repeatpath"));
            }
            else if (!tEv.Un(this.p))
            {
                if (this.parentType.Equals("EntitySet"))
                {
                    if (navigationType.Equals("Collection"))
                    {
                        // Example for an EntitySet with a collection navigation: repeat rows on
                        // "/feed/entry", with sub-rows from "/feed/entry/link/inline/feed/entry".
                        subRepeatPaths.Add("/feed/entry/link/inline/feed/entry");
                    }
                    else
                    {
                        subRepeatPaths.Add("/feed/entry/link/inline/entry");
                    }
                    repeatPaths.Add("/feed/entry");
                }
                else if (this.parentType.Equals("Singleton"))
                {
                    if (navigationType.Equals("Collection"))
                    {
                        subRepeatPaths.Add("/entry/link/inline/feed/entry");
                    }
                    else
                    {
                        subRepeatPaths.Add("/entry/link/inline/entry");
                    }
                    repeatPaths.Add("/entry");
                }
                else if (this.parentType.Equals("NavigationCollection"))
                {
                    if (navigationType.Equals("Collection"))
                    {
                        subRepeatPaths.Add("/inline/feed/entry/link/inline/feed/entry");
                    }
                    else
                    {
                        subRepeatPaths.Add("/inline/feed/entry/link/inline/entry");
                    }
                    repeatPaths.Add("/inline/feed/entry");
                }
                else if (this.parentType.Equals("NavigationEntity"))
                {
                    if (navigationType.Equals("Collection"))
                    {
                        subRepeatPaths.Add("/inline/entry/link/inline/feed/entry");
                    }
                    else
                    {
                        subRepeatPaths.Add("/inline/entry/link/inline/entry");
                    }
                    repeatPaths.Add("/inline/entry");
                }
            }
            else
            {
                if (this.parentType.Equals("EntitySet") || this.parentType.Equals("Singleton"))
                {
                    repeatPaths.Add("/feed/entry");
                    repeatPaths.Add("/entry");
                }
                else if (this.parentType.Equals("NavigationCollection"))
                {
                    repeatPaths.Add("/inline/feed/entry");
                }
                else if (this.parentType.Equals("NavigationEntity"))
                {
                    repeatPaths.Add("/inline/entry");
                }
            }
            this.AddCollectionPaths(repeatPaths, subRepeatPaths, aggregateMap, collections);
            elementMap.S("/feed/count", "odata:count");
            elementMap.S("/inline/count", "odata:count");
            elementMap.S("/inline/feed/count", "odata:count");
            elementMap.S("/count", "odata:count");
            // The aggregate count comes from aggregate:name and is paired by index with
            // aggregate:path.
            for (int i = 0; i < settings.Uw("aggregate:name"); i++)
            {
                aggregateMap.S(settings.sw("aggregate:path", i), settings.sw("aggregate:name", i));
            }
            // Unlike the JSON table, these paths get no prefix, and the count is taken from
            // elementmap:name.
            for (int i = 0; i < settings.Uw("elementmap:name"); i++)
            {
                elementMap.S(settings.sw("elementmap:path", i), settings.sw("elementmap:name", i));
            }
            xmlParser.A(aggregateMap);
            xmlParser.P(subRepeatPaths);
            xmlParser.J(elementMap, repeatPaths, true);
        }

        /// <summary>
        /// Reports response headers and cookies once. reportHeaders is cleared after the first
        /// read, so later calls add nothing until ad sets it again.
        /// </summary>
        public void XX(sns settings)
        {
            szW headers = null;
            szW cookies = null;
            if (reportHeaders)
            {
                headers = response.x();
                cookies = response.q();
                reportHeaders = false;
            }
            int index = 0;
            if (headers != null)
            {
                szW columns = (szW)settings.ml().ap();
                szk values = (szk)settings.ml().@as();
                // When the fullurl column is added, values get nulls through values.Add while
                // values.k() is below columns.C() - 1, and requestUrl is then appended.
                if (!columns.ContainsKey("fullurl"))
                {
                    columns.S("fullurl", columns.C());
                    while (values.k() < columns.C() - 1)
                    {
                        values.Add(null);
                    }
                    values.Add(requestUrl);
                }
                // Headers are written as name and value pairs with index starting at 1, in the
                // order headers.J() yields them.
                for (szy keys = headers.J(); keys.aU();)
                {
                    index++;
                    string name = (string)keys.at();
                    settings.ml().Ib("odata:header_name", name, index);
                    settings.ml().Ib("odata:header_value", (string)headers.W(name), index);
                }
            }
            if (cookies != null)
            {
                Clx cookieText = new Clx();
                for (szy keys = cookies.J(); keys.aU();)
                {
                    string name = (string)keys.at();
                    // Cookies are joined into one "name=value; name=value" string. Example: a=1
                    // and b=2 give "a=1; b=2", written under the next index with the name
                    // "cookies".
                    cookieText.mp(cookieText.k() > 0 ? "; " : "").mp(name).mp("=").mp(cookies.W(name));
                }
                index++;
                settings.ml().Ib("odata:header_name", "cookies", index);
                settings.ml().Ib("odata:header_value", cookieText.ToString(), index);
            }
            settings.af();
        }

        /// <summary>
        /// Takes no action on the items it receives.
        /// </summary>
        public void Xp(Dji<sQO> items)
        {
        }
    }

    /// <summary>
    /// Message translator. Keys are the unformatted English message templates, including their {0}
    /// and {1} placeholders, and values are the Japanese texts.
    /// </summary>
    internal class CRt : tsj
    {
        private sxa<string, string> translations = null;

        protected internal CRt()
        {
            translations = new sxa<string, string>();
            translations.W("Invalid parameter. Use the syntax paramname=value.", "無効なパラメーターです。構文paramname=valueを使用してください。");
            translations.W("An error occurred while reading the metadata. There is a mismatch in the number of ReferentialConstraint properties for the table.", "メタデータの読み取り中にエラーが発生しました。テーブルのReferentialConstraintプロパティの数に不一致があります。");
            translations.W("Unable to find the table {0}.", "テーブル{0}が見つかりません。");
            translations.W("The Complex Type is invalid.", "複合型は無効です。");
            translations.W("The type {0} is not a recognized type. Available types are listed on http://docs.oasis-open.org/odata/odata/v4.0/errata02/os/complete/part3-csdl/odata-v4.0-errata02-os-part3-csdl-complete.html#_Toc406397943", "型{0}は、認められた型ではありません。使用できる型は、http://msdn.microsoft.com/en-us/library/gg309461.aspxにリストされています。");
            translations.W("Unable to determine the name of the temporary table used to perform the bulk operation.", "一括操作の実行に使用する一時テーブルの名前を特定できません。");
            translations.W("Unable to find a table that matches {0}.", "{0}と一致するテーブルが見つかりません。");
            translations.W("The Id specified in the NavigateFromUrl was invalid. This value must match the Id of an entity in the OData source.", "NavigateFromUrlに指定されたIDは無効でした。この値は、ODataソースにあるエンティティのIDと一致している必要があります。");
            translations.W("Unable to find a relationship between the {0} table and the supplied data URL. Select data from a related table or remove the data URL from the connection.", "{0}テーブルと提供されたデータURLとの関係が見つかりません。関連するテーブルからデータを選択するか、接続からデータURLを削除してください。");
            translations.W("{0} cannot be joined to {1}. There is no navigation property in the OData structure that navigates from {0} to {1}.", "{0}を{1}に結合できません。{0}から{1}に移動するOData構造体にNavigationプロパティがありません。");
            translations.W("Unable to perform the requested join. There are too many child tables of {0} with a one-to-many relationship.", "要求された結合を実行できません。1対多の関係を持つ{0}の子テーブルが多すぎます。");
            translations.W("The function {0} has too many inputs. Input a maximum of {1} inputs.", "関数{0}の入力が多すぎます。入力は最大{1}個です。");
            translations.W("The function {0} is not a recognized OData function.", "関数{0}は、認められたOData関数ではありません。");
            translations.W("The format of the name '{0}' is incorrect. Column references in join queries should be of the form [Schema].(Table|Alias).ColumnName.", "名前'{0}'の形式が正しくありません。Joinクエリーの列参照は、[Schema].(Table|Alias).ColumnNameの形式でなければなりません。");
            translations.W("Unrecognized response from the server.", "サーバーから認識できない応答がありました。");
            translations.W("The server did not return any tables.", "サーバーはテーブルを返しませんでした。");
            translations.W("The OAuthRequestTokenURL must be specified when using OAuth version 1.0.", "OAuthバージョン1.0を使用する場合は、OAuthRequestTokenURLを指定する必要があります。");
            translations.W("The OAuthAccessTokenURL must be specified.", "OAuthAccessTokenURLを指定する必要があります。");
            translations.W("The OAuthClientId and OAuthClientSecret values must be specified.", "OAuthClientIdとOAuthClientSecretの値を指定する必要があります。");
        }

        /// <summary>
        /// Returns a translation only when language equals tfz.l and translations.v gives text for
        /// which tEv.Un is false. In every other case the message comes back unchanged. Lookup is
        /// by the exact template string.
        /// </summary>
        public string VG(string language, string message)
        {
            if (language.Equals(tfz.l))
            {
                string translated = translations.v(message);
                if (!tEv.Un(translated))
                {
                    return translated;
                }
            }
            return message;
        }

        /// <summary>
        /// Builds an error through tfz.v using the shared instance o, so messages created here can
        /// pass through VG.
        /// </summary>
        public static tmi J(string code, string message, params object[] args)
        {
            return tfz.v(o, code, message, args);
        }

        /// <summary>
        /// Shared instance created once, when the class is first initialised.
        /// </summary>
        public static CRt o = new CRt();
    }
}
