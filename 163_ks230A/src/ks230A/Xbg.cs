/*
 * Wraps queries so they keep their own output columns, per-alias attributes and correlation state
 * while forwarding most calls to the wrapped query. It also holds driver settings with a shared
 * default instance, and expression nodes that build, run and cache sub-queries through the parser.
 * Correlated sub-queries use Xov to inline outer column values, or else pass the outer columns to
 * the parser as a tracker. A window or ordering node keeps its direction and null-order arrays in
 * a lazily built evaluator. Comparer-sorted caches, a row hash set that drops duplicates on a
 * column subset, and a case-insensitive string comparer support evaluation.
 */
using System;
using System.Data.Common;
using System.Collections;

namespace ks230A {
    ///////////////////////////////////////////////////////////////////////////
    internal sealed class Xbe : tP {
    ///////////////////////////////////////////////////////////////////////////

    private int _seed = 0;

    /// <summary>
    /// Keeps the seed as given; xw hands it back unchanged on each call, with no generation step.
    /// </summary>
    public Xbe(int seed) {
        _seed = seed;
    }

    public override int xw() {
        int c = _seed;
        return c;
    }
    }


    ///////////////////////////////////////////////////////////////////////////
    internal sealed class Xbr : Xbt, bo, Pzw {
    ///////////////////////////////////////////////////////////////////////////

    private bo _query;
    /// <summary>
    /// Held separately from the wrapped query, so xY changes this wrapper's XFH without touching
    /// the inner query's.
    /// </summary>
    private XFH _qp;
    private PdM _limitTable;
    /// <summary>
    /// Created lazily by the first Mp call; while it is null, wN defers entirely to the inner query
    /// chain.
    /// </summary>
    private Xjj<string, Xor> _overrideResultColumnMap = null;
    private XFC _clientOutputMetadata;
    /// <summary>
    /// Outer key is the alias object; the inner map is keyed by attribute name. MO writes under
    /// "LIMIT" and wY reads that key.
    /// </summary>
    private Xjj<Object, Xjj<String, Object>> _tableAliasToAttributes;

    /// <summary>
    /// A non-null tracker is what makes Dx report true.
    /// </summary>
    private Xjy _correlatedAliasTracker = null;
    private bool _isOptimized = false;

    /// <summary>
    /// Output metadata comes from the caller when given, otherwise it is derived from the query
    /// chain and the parsed column list. The attributes start from the nearest wrapped query that
    /// has any.
    /// </summary>
    public Xbr(bo query, XFH qp, XFC metadata, Xjy corAliasTracker) {
        _query = query;
        _qp = qp;
        _correlatedAliasTracker = corAliasTracker;
        _clientOutputMetadata = metadata == null ? computeExternalOutputMetadata(query, qp) : metadata;
        _tableAliasToAttributes = findCumulativeAttributes(query);
    }

    /// <summary>
    /// Walks down through nested Xbt wrappers via DM and returns the first non-null attribute map.
    /// Example: wrapper A with no map wraps B with a map, which wraps a plain query; A gets B's
    /// map. When the inner wrapper is an Xbr, DG hands back its field itself, so MO calls here then
    /// add to that same map object.
    /// </summary>
    private static Xjj<Object, Xjj<String, Object>> findCumulativeAttributes(bo query) {
        while(query is Xbt) {
            Xjj<Object, Xjj<String, Object>> currentAttributes = ((Xbt)query).DG();
            if(currentAttributes != null) {
                return currentAttributes;
            }

            query = ((Xbt)query).DM();
        }

        return null; // no attributes are present for this query
    }

    /// <summary>
    /// The loop stops at the deepest Xbt whose DM is no longer an Xbt, so the metadata comes from
    /// the last wrapper, not from the plain query beneath it. If the parsed query has no explicit
    /// column list (g() null or empty), that metadata is used as is.
    /// </summary>
    private static XFC computeExternalOutputMetadata(bo query, XFH qp) {
        while(query is Xbt && ((Xbt)query).DM() is Xbt) {
            query = ((Xbt)query).DM();
        }

        XFC clientOutMeta = query.rK();     // output query's output cols

        PoS parsedQuery = qp.b().l();
        if(parsedQuery.g() == null || parsedQuery.g().y() == 0) {
            return clientOutMeta; // no override
        }

        XFC newClientOutMeta = new XFC();

        // Builds one output column per explicit column, in the order of the explicit list, always
        // under the explicit name eCol.i().
        Pow<PwF> eCols = parsedQuery.g().F();
        try {
            while(eCols.MoveNext()) {
                PwF eCol = eCols.get_Current();
                Object dt = eCol.R();
                int size = eCol.W();
                // Only columns without their own type look one up. They borrow type and size from
                // the first output column whose name matches the alias.
                if(dt == null) {
                    Pow<XFl> oCols = clientOutMeta.F();
                    try {
                        while(oCols.MoveNext()) {
                            XFl oCol = oCols.get_Current();

                            String eColName = oCol.R();
                            // Normalize out drvr-specific quoting:
                            if(eColName.StartsWith("@")){
                                eColName = llC.X(eColName, 1);
                            }

                            String aliasName = eCol.i();
                            // Normalize out drvr-specific quoting:
                            if(aliasName.StartsWith("@")){
                                aliasName = llC.X(aliasName, 1);
                            }

                            // The break makes the first match win. If nothing matches, dt stays
                            // null and the size from eCol.W() is kept.
                            if(XwH.l(eColName, aliasName)) {
                                dt = oCol.k();
                                size = oCol.l();
                                break;
                            }
                        }
                    } finally {
                        if(oCols != null) {
                            ((IDisposable)oCols).Dispose();
                        }
                    }
                }

                XFl nCol = new XFl(eCol.i(), size, dt);
                newClientOutMeta.Add(nCol);
            }
        } finally {
            if(eCols != null) {
                ((IDisposable)eCols).Dispose();
            }
        }

        return newClientOutMeta;
    }

    public Xjj<Object, Xjj<String, Object>> DG() {
        Xjj<Object, Xjj<String, Object>> attribs = _tableAliasToAttributes;
        return attribs;
    }

    /// <summary>
    /// Ignored when either argument is null. The ContainsKey check keeps one inner map per alias,
    /// so other attributes already stored for that alias stay in place.
    /// </summary>
    public void MO(PdM aliasCt, Pot aliasLimit) {
        if((aliasCt == null) || (aliasLimit == null)) {
            return;
        }

        if(_tableAliasToAttributes == null) {
            _tableAliasToAttributes = new Xjj<Object, Xjj<String, Object>>();
        }

        Xjj<String, Object> aliasAttribs;
        if(_tableAliasToAttributes.ContainsKey(aliasCt)) {
            aliasAttribs = _tableAliasToAttributes.s(aliasCt);
        } else {
            aliasAttribs = new Xjj<String, Object>();
            _tableAliasToAttributes.C(aliasCt, aliasAttribs);
        }

        aliasAttribs.C("LIMIT", aliasLimit);
    }

    /// <summary>
    /// Returns null when there is no map, the alias is unknown, or no "LIMIT" entry exists;
    /// otherwise the stored value is cast to Pot.
    /// </summary>
    public Pot wY(PdM aliasCt) {
        if((_tableAliasToAttributes == null) || !_tableAliasToAttributes.ContainsKey(aliasCt)) {
            return null;
        }

        Xjj<String, Object> aliasAttribs = _tableAliasToAttributes.s(aliasCt);
        return aliasAttribs.ContainsKey("LIMIT") ? (Pot)aliasAttribs.s("LIMIT") : null;
    }

    //////////////////////////////////////
    // Xbt implementation
    ////////////////////////////////////// 
    public bo DM() {
        bo q = _query; return q;
    }

    //////////////////////////////////////
    // bo implementation
    ////////////////////////////////////// 
        public bX rQ() {
            bX r = _query.rQ(); return r;
        }

        public string rD() {
            string r = _query.rD(); return r;
        }        

        public XFH rY() {
            XFH r = _qp; return r;
        }

            public void xY(XFH value) {
                _qp = value;
            }
            
        /// <summary>
        /// Returns the metadata fixed at construction, not the wrapped query's rK.
        /// </summary>
        public XFC rK() {
            XFC r = _clientOutputMetadata; return r;
        }

            /// <summary>
            /// The argument is dropped, so rK keeps returning the construction-time metadata.
            /// </summary>
            public void xK(XFC value) {
            }
        
        /// <summary>
        /// Does nothing and does not forward to the wrapped query.
        /// </summary>
        public void rh() {
        }

            /// <summary>
            /// The optimized flag belongs to this wrapper only. The xf and xN setters below write
            /// through to the inner query instead.
            /// </summary>
            public void xh(bool value) {
                _isOptimized = value;
            }
            
        public bool rp() {
            bool r = _isOptimized; return r;
        }

        public int rf() {
            int r = _query.rf(); return r;
        }

            public void xf(int value) {
                _query.xf(value);
            }
        
        public bool rN() {
            bool r = _query.rN(); return r;
        }        
        
            public void xN(bool value) {
                _query.xN(value);
            }

        // Xbt advanced implementation

        public bo TD() {
            bo r = _query; return r;
        }

        public void wD(Xjy value) {
            _correlatedAliasTracker = value;
        }
        public Xjy DS() {
            Xjy r = _correlatedAliasTracker; return r;
        }
        /// <summary>
        /// True exactly when a tracker was passed to the constructor or set through wD.
        /// </summary>
        public bool Dx() {
            bool r = _correlatedAliasTracker != null; return r;
        }

        public void wf(PdM value) {
            _limitTable = value;
        }
        public PdM Dr() {
            PdM r = _limitTable; return r;
        }
        
        /// <summary>
        /// Keys are lower-cased with ToLower, which uses the current culture, so lookups in wN
        /// match regardless of case. A null colAlias throws.
        /// </summary>
        public void Mp(string colAlias, Xor xrc) {
            if(_overrideResultColumnMap == null) {
                _overrideResultColumnMap = new Xjj<string, Xor>();
            }
            _overrideResultColumnMap.C(colAlias.ToLower(), xrc);
        }
        /// <summary>
        /// Only an Xbt inner query can resolve aliases; any other inner query yields null.
        /// </summary>
        private Xor innerResultColumn(string webformResultColAlias) {
            return _query is Xbt ? ((Xbt)_query).wN(webformResultColAlias) : null;
        }
        /// <summary>
        /// Lookup order is this wrapper's overrides, then the inner wrapper's wN, recursively.
        /// Example: after Mp("Total", x), wN("TOTAL") lowers to "total" and returns x. When no
        /// override map exists, the alias goes down unlowered.
        /// </summary>
        public Xor wN(string webformResultColAlias) {
            if(_overrideResultColumnMap == null) {
                return innerResultColumn(webformResultColAlias);
            } else {
                webformResultColAlias = webformResultColAlias.ToLower();
                return _overrideResultColumnMap.ContainsKey(webformResultColAlias) ? _overrideResultColumnMap.s(webformResultColAlias) : innerResultColumn(webformResultColAlias);
            }
        }
        
        // Capability extensions

        public string[] rO() {
            string[] r = _query.rO(); return r;
        }
        
        public string xp(string options) {
            string r = _query.xp(options); return r;
        }

        public void Sx(string options, string optdoc) {
            _query.Sx(options, optdoc);
        }
    }


    ///////////////////////////////////////////////////////////////////////////
    internal abstract class Xbg {
    ///////////////////////////////////////////////////////////////////////////

    private bool _useExtendedLiterals = false;
    /// <summary>
    /// Equals 150000. wp accepts only 1 to 149999, so this default is the only way the field holds
    /// 150000.
    /// </summary>
    private int _driverDataFetchSize = 150000*1;
    private bool _allowIdentShadowDMLKeyw = false;
    private int _identClassId = 0;
    private string _defaultTsStorageUaDt = null;
    /// <summary>
    /// Seeded with two keywords by the constructor. Passing a non-null list to C replaces the whole
    /// list, dropping those two.
    /// </summary>
    private PjN<Pbw> _dynamicallyReservedKeywords = new PjN<Pbw>();

    private bool _wildcardTableCols = true;

    private bool _useOriginalSchemaOutput = false;
    private int _maximalValidationLevel = 10;
    private int _autogenInsertIntoDiscardedPKCol = -1;
    
    private bool _checkDupExactAlias = false;
    private bool _checkDupImpliedColLabel = false;
    private bool _multipleParameterValues = false;
                
    /// <summary>
    /// Shared default instance, created when the type is first used.
    /// </summary>
    public static Xbg ckx = new Xbz(); // default instance

        /// <summary>
        /// Every instance, including subclasses, starts with these two keywords reserved.
        /// </summary>
        public Xbg() {
            _dynamicallyReservedKeywords.Add(Pbw.AdT);
            _dynamicallyReservedKeywords.Add(Pbw.Aab);
        }

        /// <summary>
        /// The base class returns null; Xbz overrides it to return a new instance.
        /// </summary>
        public virtual Xbg DV() {
            Xbg driver = null;
            return driver;
        }

        ///////////////////////
        // parser config
        /////////////////////// 
        protected virtual void wK(bool b) {
            _useExtendedLiterals = b;
        }
        
        /// <summary>
        /// Calls C with a null string. Because C assigns s unconditionally, this also resets v() to
        /// null.
        /// </summary>
        protected virtual void P(bool b, int i, PjN<Pbw> c) {
            C(b, i, c, null);
        }

        /// <summary>
        /// Zero or negative i becomes 0 (for example -3 gives 0). A null c keeps the current
        /// keyword list. s is always overwritten, even with null.
        /// </summary>
        protected virtual void C(bool b, int i, PjN<Pbw> c, string s) {
            _allowIdentShadowDMLKeyw = b;
            _identClassId = i > 0 ? i : 0;
            if(c != null) {
                _dynamicallyReservedKeywords = c;
            }
            _defaultTsStorageUaDt = s;
        }
        
        protected virtual void wh(bool b) {
            _wildcardTableCols = b;
        }
        
        //////////////////////////////////////
        // driver config constants
        ////////////////////////////////////// 
        public bool W() {
            bool b = _useExtendedLiterals;
            return b;
        }

        public bool U() {
            bool b = _allowIdentShadowDMLKeyw;
            return b;
        }

        public int F() {
            int i = _identClassId;
            return i;
        }
        
        public string v() {
            string s = _defaultTsStorageUaDt;
            return s;
        }

        public PjN<Pbw> E() {
            PjN<Pbw> keywords = _dynamicallyReservedKeywords;
            return keywords;
        }

        /// <summary>
        /// Values outside 1 to 149999 are silently ignored. For example, 0 and 200000 both leave
        /// the current size in place.
        /// </summary>
        public void wp(int fetchSize) {
            if( (fetchSize > 0) && (fetchSize < 150000) ) {
                _driverDataFetchSize = fetchSize;
            }
        }

            public int R() {
                int i = _driverDataFetchSize;
                return i;
            }

        public bool s() {
            bool b = _wildcardTableCols;
            return b;
        }

        public bool l() {
            bool b = _useOriginalSchemaOutput;
            return b;
        }

        public int d() {
            int i = _maximalValidationLevel;
            return i;
        }

        /// <summary>
        /// Defaults to -1.
        /// </summary>
        public int C() {
            int i = _autogenInsertIntoDiscardedPKCol;
            return i;
        }

        public bool P() {
            bool b = _checkDupExactAlias;
            return b;
        }

        public bool H() {
            bool b = _checkDupImpliedColLabel;
            return b;
        }

        public bool k() {
            bool b = _multipleParameterValues;
            return b;
        }

    }


    ///////////////////////////////////////////////////////////////////////////
    internal sealed class Xbz : Xbg {
    ///////////////////////////////////////////////////////////////////////////
        public override Xbg DV() {
            // Each call builds a fresh Xbz; the shared ckx instance is not returned.
            Xbg driver = new Xbz();
            return driver;
        }
    }



    ///////////////////////////////////////////////////////////////////////////
    internal class XoP : Xjk, XoF, XjS {
    ///////////////////////////////////////////////////////////////////////////

    private PdM _qualifiedAlias;

    /// <summary>
    /// The table name serves as both base table and alias, and the column expression as the name
    /// expression.
    /// </summary>
    internal XoP(PwF c, XMi p, string tableName) : this((Pot)c, p, tableName, tableName) {
    }
    /// <summary>
    /// nameExpr is passed twice and the shared placeholder stands in for the name. The static field
    /// is set before any instance exists, so it is never null here.
    /// </summary>
    protected XoP(Pot nameExpr, XMi parent, string baseTableName, string aliasName) : base(nameExpr, nameExpr, baseTableName, _placeholderName, aliasName, XjH.W, parent) {
    }
    /// <summary>
    /// Copies only the reference to the qualified alias; both objects then share the same PdM.
    /// </summary>
    protected XoP(XoP src) : base((XjS)src) {
        _qualifiedAlias = src._qualifiedAlias;
    }
    protected override XjH QT() {
        XjH clone = new XoP(this);
        return clone;
    }

    /// <summary>
    /// A qualified alias set through wK takes precedence over the plain wY() name.
    /// </summary>
    protected string X() {
        string a = _qualifiedAlias == null ? wY() : _qualifiedAlias.g();
        return a;
    }

    public void wK(PdM aq) {
        _qualifiedAlias = aq;
    }

    private static PdM _placeholderName = new PdM(XjH.W);
    }


    ///////////////////////////////////////////////////////////////////////////
    internal abstract class XoX : XoP {
    ///////////////////////////////////////////////////////////////////////////
    private Pdk _subquery;
    /// <summary>
    /// Resolved in the constructor to the nearest Xbd found by walking the parser chain.
    /// </summary>
    private Xbd _parser;
    private Xoe _context;
    /// <summary>
    /// Cached evaluation result. b() reuses it unless wO asks for a rerun, and Ax clears it for
    /// dependent sub-queries.
    /// </summary>
    private XMP _result;
    private string _resultColAlias;

    private bool _isIndependent;
    private bool _repeatedCatalogInvocation;
    /// <summary>
    /// Set on each run by wB; used for the trace output and for the SQL text in error messages.
    /// </summary>
    private PoS _parsedSubquery;

    /// <summary>
    /// Subclasses supply the clone factory (I), the acceptance test for raw results (wh), and the
    /// conversion of results into a value (wp).
    /// </summary>
    protected abstract XjH I(Pdk subquery, string resultColAlias, XMi parent, bool repeatedCatalogInvocation, Xbd parser, Xoe context);
    protected abstract bool wh(kt results);
    protected abstract XMP wp(kt results);
    
    /// <summary>
    /// Walks from parser.Dc() through cZ until an Xbd appears. If the chain ends or throws, the
    /// given parser is used. The result alias doubles as table and alias name for the base.
    /// </summary>
    internal XoX(Pdk subquery, string resultColAlias, XMi parent, bool repeatedCatalogInvocation, bool isIndependent, Xbd parser, Xoe context) : base((Pot)subquery, parent, resultColAlias, resultColAlias) {
        _subquery = subquery;
        Hv g = parser.Dc();
        try {
            while(g != null && !(g is Xbd)) {
                g = g.cZ();
            }
        } catch(Exception) { g = null; }
        _parser = g == null ? parser : (Xbd)g;
        
        _context = context;
        _resultColAlias = resultColAlias;
        _isIndependent = isIndependent;
        _repeatedCatalogInvocation = repeatedCatalogInvocation;
    }
    
    /// <summary>
    /// base.X() is needed to reach XoP's name, since this class's own parameterless X returns the
    /// context. The descriptor is named after that alias and the result column alias.
    /// </summary>
    protected Pzi X(int cmpLength, int flags) {
        Pzi outCol = new Pzr(cmpLength, "", "", base.X(), base.X(), this._resultColAlias, this._resultColAlias, flags, 0, 2000, 0, 0, false, false, false, true, true, false, false, null, null, null);
        return outCol;
    }

    /// <summary>
    /// The flags argument is ignored; 16 is always passed.
    /// </summary>
    protected virtual Pzi k(int cmpLength, int flags) {
        Pzi outCol = X(cmpLength, 16);
        return outCol;
    }

    /// <summary>
    /// The matcher is cast to PoS before wrapping, so a matcher of any other kind throws an
    /// InvalidCastException here.
    /// </summary>
    protected virtual Xbt MB(PdC matcher, Xjy corAliasTracker) {
        Xbt result = _parser.uG(_context.DN(), new PNz((PoS)matcher), null, corAliasTracker);
        Xbt tq = result;
        return tq;
    }

    /// <summary>
    /// Returning false lets b() reuse a cached result; subclasses can return true to force a rerun.
    /// </summary>
    protected virtual bool wO(bool isResultQuery) {
        bool g = false;
        return g;
    }

    /// <summary>
    /// Builds the query, records its parsed form, traces it when Xbw.c is set, and runs it through
    /// the parser. Results that fail wh raise an exception carrying the SQL text rendered by PoM.
    /// </summary>
    protected virtual kt wB(bool isResultQuery) {
        Xbt query = k();       
        _parsedSubquery = query.rY().b().l();
        
        if(Xbw.c) {
            Xbw.H("*** Executing correlated or scalar sub-query *** ->\n\t" + _parsedSubquery);
        }

        kt results = _parser.SZ(query, 0, false);
        if(!q(results)) {
            PoM nq = PoM.y();
            string sql = nq.ul(_parsedSubquery);
            throw new Exception("Sub-query result is wrong or not supported: " + sql);
        }

        kt r = results; 
        return r;
    }

    protected Xoe X() {
        Xoe e = _context;
        return e;
    }

    /// <summary>
    /// Clearing _result before running means a failed run leaves no stale value. The finally block
    /// releases results through xI unless DJ says to keep them, including when wp throws. If wB
    /// throws, results is still null and nothing is released.
    /// </summary>
    protected XMP b(bool isResultQuery) {
        XMP g;

        if((_result != null) && !wO(isResultQuery)) {
            g = _result;
        } else 
            {
            _result = null;
            kt results = null;
            try {
                results = wB(isResultQuery);
    
                this._result = H(results);
                g = this._result;
            } finally {
                if(results != null && !DJ()) {
                    results.xI();
                }
            }
        }
        
        return g;
    }

    /// <summary>
    /// False means results are always released right after conversion in b().
    /// </summary>
    public virtual bool DJ() {
        bool r = false;
        return r;
    }

    /// <summary>
    /// Returns -99 until a result has been computed.
    /// </summary>
    public override int wS() {
        int l = _result != null ? _result.wS() : -99;
        return l;
    }

    public override bool wA() {
        bool iif = (wG() != null && wG().wA()) || _repeatedCatalogInvocation;
        return iif;
    }

    /// <summary>
    /// Does nothing; subclasses with outer columns override this to pass replacements on.
    /// </summary>
    public override void rB(XMy lhs, XMy rhs) {}

    /// <summary>
    /// No dependencies by default; Xol overrides this with its outer columns.
    /// </summary>
    public override PjN<XMy> wV() {
        PjN<XMy> deps = null;
        return deps;
    }

    public override bool wJ() {
        bool r = true;
        return r;
    }

    /// <summary>
    /// Two sub-query nodes compare equal (0) only when QM() returns the same object. Every other
    /// case, including any exception, gives -1, so this never reports greater-than.
    /// </summary>
    public override int rO(XMP rhs, Xoe em) {
        try {
            return (rhs is XoX && (object)QM() == (object)((XoX)rhs).QM()) ? 0 : -1;
        } catch(Exception) {
            return -1;
        }
    }

    public override void AS(Xoe em) {
    }

    /// <summary>
    /// Clearing the cache forces b to rerun the sub-query on every call. Independent sub-queries
    /// run once and reuse the result.
    /// </summary>
    public override XMP Ax(XMM btps) {
        if(!_isIndependent) { // false => has reference to outer query, i.e., correlated or scalar sub-query
            _result = null;
        }
        
        XMP g = b(false);
        return g;
    }

    public override XMP Ar(XMM btps) {
        XMP g = Ax(btps); 
        return g;
    }    

    /// <summary>
    /// Clones through the subclass factory, passing the node's current parent from wG().
    /// </summary>
    protected override XjH QT() {
        XjH clone = I(_subquery, _resultColAlias, wG(), _repeatedCatalogInvocation, _parser, _context);
        return clone;
    }
        
    /// <summary>
    /// Exceptions from k are swallowed. A failed or null result falls back to the plain descriptor
    /// with flags 16.
    /// </summary>
    public override Pzi rZ(int cmpLength, int flags) {
        Pzi outCol = null;
        try {
            outCol = k(cmpLength, flags); 
        } catch(Exception) {}
        Pzi h = outCol == null ? X(cmpLength, 16) : outCol; 
        return h;
    }

    /// <summary>
    /// Any exception propagates unchanged.
    /// </summary>
    private Xbt k() {
        try {
            return MB(_subquery.Tw(), null);
        } catch(Exception) {
            throw;
        }
    }

    private bool q(kt results) {
        try {
            return wh(results);
        } catch(Exception) {
            throw;
        }
    }

    private XMP H(kt results) {
        try {
            return wp(results);
        } catch(Exception) {
            throw;
        }
    }
    }


    ///////////////////////////////////////////////////////////////////////////
    internal class Xol : XoX {
    ///////////////////////////////////////////////////////////////////////////

    private PjN<XMy> _depEval;
    /// <summary>
    /// Tracks the outer-query columns this sub-query depends on; Ax refreshes it with the current
    /// row before each run.
    /// </summary>
    private Xjy _outerColumns;

    /// <summary>
    /// The sub-query counts as independent when it has no outer columns.
    /// </summary>
    public Xol(PjN<XjM> aColArr, Pdk subquery, string resultColAlias, XMi parent, bool repeatedCatalogInvocation,
        Xbd parser, Xoe context)
        : base(subquery, resultColAlias, parent, repeatedCatalogInvocation, aColArr == null || aColArr.AT() == 0, parser, context) {
        this._outerColumns = new Xjy(aColArr);
        XjS colArg;
        XMi pw;
        lXr<XjM> i = aColArr.n();
        try {
            // For each outer column, its current parent receives rB with the column and this node,
            // the lhs/rhs pair that rB overrides in this file use for replacement. TA is then
            // called on the column with this node.
            while(i.MoveNext()) {
                colArg = i.get_Current();
                pw = colArg.wG();
                if(pw != null) {
                    pw.rB(colArg, this);
                }
                colArg.TA(this);
            }
        } finally {
            if(i != null) {
                ((IDisposable)i).Dispose();
            }
        }

        // With no outer columns, a placeholder Xda over a "dummy" expression becomes the only
        // dependency, so wV never returns an empty or null list in that case.
        if(aColArr.AT() == 0) {
            this._depEval = new PjN<XMy>();
            this._depEval.Add(new Xda(new PQw("dummy", new PoN<Pot>()), this, new PdM("dummy")));
        }
    }

    /// <summary>
    /// Copies the tracked columns into a new list, so a clone built from it does not share the
    /// tracker's list.
    /// </summary>
    protected PjN<XjM> v() {
        PjN<XjM> activeCols = new PjN<XjM>();
        XjM outCol;

        PjN<XjM> d9;
        lXr<XjM> bj = this._outerColumns.U().n();
        try {
            while(bj.MoveNext()) {
                outCol = bj.get_Current();
                activeCols.Add(outCol);
            }
        } finally {
            if(bj != null) {
                ((IDisposable)bj).Dispose();
            }
        }
        
        d9 = activeCols;
        return d9;
    }

    /// <summary>
    /// Ignored unless rhs is an XjS. Otherwise the replacement goes to each tracked column, and the
    /// first placeholder in _depEval that is lhs by reference is swapped for rhs.
    /// </summary>
    public override void rB(XMy lhs, XMy rhs) {
        if(!(rhs is XjS)) {
            return;
        }
        PjN<XjM> depCols = this._outerColumns.U();

        for(int i = 0; i < depCols.AT(); i++) {
            XjM depCol = depCols.Jw(i);
            depCol.rB(lhs, rhs);
        }
            
        if(_depEval != null) {
            for(int i = 0; i < _depEval.AT(); i++) {
                if(lhs == _depEval.Jw(i)) {
                    _depEval.X(i, rhs);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// With tracked columns, returns a fresh copy of them; otherwise returns the placeholder list
    /// itself, not a copy.
    /// </summary>
    public override PjN<XMy> wV() {
        PjN<XMy> depCols;
        if(this._outerColumns.U().AT() > 0) {
            depCols = new PjN<XMy>();
            XjM depCol;
            lXr<XjM> i = this._outerColumns.U().n();
            try {
                while(i.MoveNext()) {
                    depCol = i.get_Current();
                    depCols.Add(depCol);
                }
            } finally {
                if(i != null) {
                    ((IDisposable)i).Dispose();
                }
            }
        } else {
            depCols = this._depEval;
        }

        return depCols;
    }
    
    protected override XjH I(Pdk subquery, string resultColAlias, XMi parent, bool repeatedCatalogInvocation, Xbd parser, Xoe context) {
        XjH clone = new Xol(v(), subquery, resultColAlias, parent, repeatedCatalogInvocation, parser, context);
        return clone;
    }

    public override bool wI() {
        bool val = true;
        return val;
    }

    /// <summary>
    /// The base does nothing, so the real work is passing the context to the outer-column tracker.
    /// </summary>
    public override void AS(Xoe em) {
        base.AS(em);
        this._outerColumns.l(em);
    }

    /// <summary>
    /// The tracker is updated from the current row before the base evaluation runs the sub-query,
    /// so the run sees the current outer values.
    /// </summary>
    public override XMP Ax(XMM rl) {
        this._outerColumns.g(rl);
        XMP xrc = base.Ax(rl);
        return xrc;
    }

    /// <summary>
    /// With no outer columns, builds without a tracker. Otherwise a copy of the matcher is
    /// rewritten by Xov. If every outer column was referenced, the rewritten copy is built without
    /// a tracker; if not, the original matcher goes with the tracker. Example: two outer columns
    /// with only one referenced means g() is false, so the original plus tracker is used.
    /// </summary>
    protected override Xbt MB(PdC matcher, Xjy corAliasTracker) {        
        if(this._outerColumns == null || this._outerColumns.U() == null || this._outerColumns.U().AT() == 0) {
            return base.MB(matcher, null);
        }

        Xov g = new Xov(this._outerColumns);
        PdC expr = (PdC)matcher.AD();
        g.xL(new PNz((PoS)expr));
        
        if(g.g()) {
            // All outer columns are referenced
            return base.MB(expr, null);
        }
        
        return base.MB(matcher, this._outerColumns);
    }

    /// <summary>
    /// Any non-null result set is accepted.
    /// </summary>
    protected override bool wh(kt results) {
        bool val = results != null;
        return val;
    }

    /// <summary>
    /// Maps the result to one of two fixed values, depending on x.xJ().
    /// </summary>
    protected override XMP wp(kt x) {
        XMP xrc = x.xJ() ? XMo.S : XMo.c;
        return xrc;
    }
    }


    ///////////////////////////////////////////////////////////////////////////
    internal sealed class XoC : Xol {
    ///////////////////////////////////////////////////////////////////////////

    private bool _isResultQuery;
        
    public XoC(bool isResultQuery, PjN<XjM> aColArr, Pdk subquery, string resultColAlias, XMi parent,
        bool repeatedCatalogInvocation, Xbd parser, Xoe context)
        : base(aColArr, subquery, resultColAlias, parent, repeatedCatalogInvocation, parser, context) {
        this._isResultQuery = isResultQuery;
    }

    protected override XjH I(Pdk subquery, string resultColAlias, XMi parent, bool repeatedCatalogInvocation, Xbd parser, Xoe context) {
        XjH clone = new XoC(this._isResultQuery, v(), subquery, resultColAlias, parent, repeatedCatalogInvocation, parser, context);
        return clone;
    }

    /// <summary>
    /// A result with xJ() true raises an exception whose message renders this node's QM() through
    /// PoM.
    /// </summary>
    protected override XMP wp(kt x) {
        XMP xrc = x.xJ() ? (XMP)new XMl(x.xu(0), x.xA()[0].U(), X().fu()) : (XMP)XMb.q;
        if(x.xJ()) {
            throw new Exception("Sub-query result cannot be a set of rows: " + PoM.y().uH(
                QM()));
        }
        return xrc;
    }

        /// <summary>
        /// Unlike the base Xol, which always answers true, this returns the flag given at
        /// construction.
        /// </summary>
        public override bool wI() {
            bool val = this._isResultQuery;
            return val;
        }
    }


    ///////////////////////////////////////////////////////////////////////////
    internal sealed class Xov : ky {
    ///////////////////////////////////////////////////////////////////////////

    private PjN<XjM> _cols;
    /// <summary>
    /// One slot per tracked column, set to 1 once SZ replaces a reference to that column; g()
    /// checks that every slot is set.
    /// </summary>
    private int[] _matched;

    public Xov (Xjy b) {
        this._cols = b.U();
        this._matched = new int[this._cols.AT()];
    }

    /// <summary>
    /// Only qualified column references (Por with non-null TL()) are candidates. Both the qualifier
    /// and the column name must match a tracked column's own qualified expression under XwH.l. On
    /// the first match, the column is evaluated with Ax(null) and its value is inlined as a new
    /// expression. Everything else goes to the base transform.
    /// </summary>
    protected override Pot SZ(Pot e) {
        Por ldExpr, exprNoParen;
        int i;
        XjM atp;
        Pot transformedExpr, rightExpr;
        
        if(e is Por) {
            ldExpr = (Por)e;
            if(ldExpr.TL() != null) {
                for(i = 0; i < this._cols.AT(); i++) {
                    atp = this._cols.Jw(i);
                    transformedExpr = atp.R().QM();
                    
                    if(transformedExpr is Por) {
                        exprNoParen = (Por)transformedExpr;
                        if(exprNoParen.TL() == null) {
                            continue;
                        }

                        string leftName = exprNoParen.TL().g(), rightName = exprNoParen.k();                     
                        if(XwH.l(leftName, ldExpr.TL().g()) &&
                           XwH.l(rightName, ldExpr.k())) {
                            // Found a match
                            XMP xl = atp.Ax(null); 
                            rightExpr = new PwF(new Pdz(xl.wS(), xl.wL(), (XFu)null));
                            this._matched[i] = 1;
                            return (Pot)rightExpr;
                        }
                    }
                }
            }
        }

        return (Pot)base.SZ(e);
    }

    /// <summary>
    /// True only when every tracked column was matched at least once. With zero columns it returns
    /// true, a case Xol.MB avoids by checking for empty first.
    /// </summary>
    public bool g() {
        for(int i = 0; i < this._matched.Length; i++) {
            if(this._matched[i] == 0) {
                return false;
            }
        }

        return true;
    }
    }


    ///////////////////////////////////////////////////////////////////////////
    internal sealed class Xoi : XMu {
    ///////////////////////////////////////////////////////////////////////////

    private XMw _evaluator;
    private bool _hasPartitionBy;
    private PoN<PNt> _orderBy;
    private Xjj<XMi, PNt> _originalOrder;

    /// <summary>
    /// The label is "ORDER BY" when both parent and partitionBy are null, "GROUP" when only parent
    /// is null, "OVER(ORDER BY)" when only partitionBy is null, and otherwise "OVER(PARTITION BY)".
    /// A non-null but empty partitionBy gets the last label while _hasPartitionBy stays false.
    /// </summary>
    public Xoi(PoN<Pot> partitionBy, PoN<PNt> orderBy, XMi parent)
        : base(
        (parent == null && partitionBy == null) ? "ORDER BY" : parent == null ? "GROUP" : partitionBy == null ? "OVER(ORDER BY)" : "OVER(PARTITION BY)", parent) {
        this._hasPartitionBy = partitionBy != null && partitionBy.y() > 0;
        PNt ae;
        Pot orderExpr;
        
        // Order items are copied into a list owned by this node, so the removals in v() do not
        // touch the caller's list. An empty orderBy leaves _orderBy null, so wQ() is false.
        if(orderBy != null && orderBy.y() > 0) {
            this._orderBy = new PoN<PNt>();
            Pow<PNt> bq = orderBy.F();
            try {
                while(bq.MoveNext()) {
                    ae = bq.get_Current();
                    this._orderBy.Add(ae);
                }
            } finally {
                if(bq != null) {
                    ((IDisposable)bq).Dispose();
                }
            }
        }

        // Order items are registered through IB first, then the partition expressions.
        if(this.wQ()) {
            Pow<PNt> bi = this._orderBy.F();
            try {
                while(bi.MoveNext()) {
                    ae = bi.get_Current();
                    IB(ae);
                }
            } finally {
                if(bi != null) {
                    ((IDisposable)bi).Dispose();
                }
            }
        }

        if(this._hasPartitionBy) {
            Pow<Pot> sr = partitionBy.F();
            try {
                while(sr.MoveNext()) {
                    orderExpr = sr.get_Current();
                    IB(orderExpr);
                }
            } finally {
                if(sr != null) {
                    ((IDisposable)sr).Dispose();
                }
            }
        }
    }

    /// <summary>
    /// Returns the internal list itself, which v() may shrink or set to null.
    /// </summary>
    public PoN<PNt> R() {
        PoN<PNt> r = this._orderBy; return r;
    }

    /// <summary>
    /// _evaluator exists only after the first rB call. This method and the delegating ones below
    /// throw a NullReferenceException if called before then.
    /// </summary>
    public override PjN<XMy> wV() {
        PjN<XMy> cd = this._evaluator.wV();
        return cd;
    }

    protected override Pzi Mc(int cmpLength, int flags) {
        Pzi q4 = this._evaluator.rZ(cmpLength, flags);
        return q4;
    }

    protected override XMP AG(XMM bsp) {
        XMP xrc = this._evaluator.Ax(bsp);
        return xrc;
    }

    /// <summary>
    /// Creates the evaluator on first use from the partition flag and wM(), then forwards the
    /// replacement. Any original-order entry is re-keyed from lhs to rhs, so v() can still find it
    /// under the new node.
    /// </summary>
    public override void rB(XMy lhs, XMy rhs) {
        if(this._evaluator == null) {
            this._evaluator = XMw.F(this._hasPartitionBy, this.wM(), this, null, null);
        }
        this._evaluator.rB(lhs, rhs);

        if(lhs != null && this._originalOrder != null && this._originalOrder.ContainsKey(lhs)) {
            PNt ae = this._originalOrder.s(lhs);
            this._originalOrder.m(lhs);
            this._originalOrder.C(rhs, ae);
        }
    }
        
        /// <summary>
        /// Direction is -1 when E() equals Pou.X and 1 otherwise. The null order is 1 when W() is
        /// true and -1 otherwise, multiplied by the direction. Example: direction -1 with W() true
        /// gives a null order of -1. The evaluator's AS runs whether or not there is an ordering.
        /// </summary>
        public override void AS(Xoe em) {
            if(this.wQ()) {
                int[] directions = new int[this._orderBy.y()];
                int[] nullOrders = new int[this._orderBy.y()];
                int idx = 0;
                Pow<PNt> orderItems = this._orderBy.F();
                try {
                    while(orderItems.MoveNext()) {
                        PNt ae = orderItems.get_Current();
                        directions[idx] = ae.E().Equals(Pou.X) ? -1 : 1;
                        nullOrders[idx] = ae.W() ? 1 : -1;
                        nullOrders[idx] *= directions[idx];
                        idx++;
                    }
                } finally {
                    if(orderItems != null) {
                        ((IDisposable)orderItems).Dispose();
                    }
                }

                this._evaluator.C(directions, nullOrders);
            }
            this._evaluator.AS(em);
        }
        
    /// <summary>
    /// Uses the evaluator's j, not the Ax path that AG uses.
    /// </summary>
    public override XMP Ar(XMM bsp) {
        XMP xrc = this._evaluator.j(bsp);
        return xrc;
    }

    public override bool wJ() {
        return this._evaluator.wJ();
    }
    
    /// <summary>
    /// True when this node partitions or any ancestor reports true.
    /// </summary>
    public override bool we() {
        bool val = (wG() != null && wG().we()) || this._hasPartitionBy;
        return val;
    }

    public override bool wQ() {
        bool wy = this._orderBy != null;
        return wy;
    }

    /// <summary>
    /// Combines the parent chain's answer with the evaluator's. The null check allows calls before
    /// the evaluator exists.
    /// </summary>
    public override bool wD() {
        bool val = (wG() != null && wG().wD()) || (this._evaluator != null && this._evaluator.wD());
        return val;    
    }

    public override bool wf() {
        bool val = (wG() != null && wG().wf()) || (this._evaluator != null && this._evaluator.wf());
        return val;
    }

    /// <summary>
    /// Does nothing until rB has created the evaluator.
    /// </summary>
    public override void AL(Xoj rl) {
        if(this._evaluator != null) {
            this._evaluator.Ap(rl);
        }
    }

    public override string wN() {
        string val = null;
        return val;
    }

    public override string wY() {
        string val = null;
        return val;
    }

    /// <summary>
    /// Int32.MaxValue, as also returned by wh.
    /// </summary>
    public override int wK() {
        int val = Int32.MaxValue;
        return val;
    }

    public override int wh() {
        int val = Int32.MaxValue;
        return val;
    }
        
    /// <summary>
    /// Looks for the first evaluator item that is lhs or one of its ancestors and moves it to the
    /// front. Example: items [e0, e1, e2] where e2 is lhs's parent become [e2, e0, e1]. The loop
    /// compares only nodes that still have a parent, so a parentless node is never matched.
    /// </summary>
    internal void a(XMy lhs) {
        if(this._evaluator == null) {
            return;
        }

        for(int i = 0; i < this._evaluator.AT(); i++) {
            XMP item = this._evaluator.Jw(i);
            XMi mi = lhs;
            while(mi.wG() != null) {
                if((object)item == (object)mi) {
                    XMP we = this._evaluator.Jw(i);
                    this._evaluator.RemoveAt(i);
                    this._evaluator.n(0, we);
                    return;
                }
                mi = mi.wG();
            }
        }
    }

    public override XMi[] wp() {
        XMi[] r = this._evaluator.wp(); return r;
    }

    /// <summary>
    /// Applies only when ordering exists and the partition has an original-order entry. The
    /// partition leaves both the evaluator and the order list. An emptied order list becomes null,
    /// so wQ() turns false. The removed item is then handed to q.
    /// </summary>
    public void v(XMy partition) {
        if(this.wQ() && this._originalOrder != null) {
            if(this._originalOrder.ContainsKey(partition)) {
                PNt ae = this._originalOrder.s(partition);
                this._evaluator.Remove(partition);
                this._orderBy.Remove(ae);
                if(this._orderBy.y() == 0) {
                    this._orderBy = null;
                }
                this.q(ae);
            }
        }
    }
        
    /// <summary>
    /// rB keeps this map's keys in step with node replacements.
    /// </summary>
    public void C(Xjj<XMi, PNt> origOrder) {
        this._originalOrder = origOrder;
    }
    }


    ///////////////////////////////////////////////////////////////////////////
    internal class XoH<Xok, XoM> : Xje<Xok, XoM>, Xou<Xok, XoM> where Xok : XMd {
    ///////////////////////////////////////////////////////////////////////////
    public XoH(Xoe context) : base(new XoH<Xok, XoM>.CI(context)) {
    }

        public System.Collections.Generic.ICollection<Xok> DA() {
            System.Collections.Generic.ICollection<Xok> c = Keys;
            return c;
        }

        public System.Collections.Generic.ICollection<XoM> DI() {
            System.Collections.Generic.ICollection<XoM> c = Values;
            return c;
        }

        /// <summary>
        /// Orders keys with the context-aware MM. A null first key sorts before any non-null key
        /// (-2147483647), and two nulls are equal. A non-null first key is compared with MM even
        /// when the second is null.
        /// </summary>
        public sealed class CI : System.Collections.Generic.IComparer<Xok> {
            private Xoe _context;
            public CI(Xoe context) {
                this._context = context;
            }

            public int Compare(Xok first, Xok second) {
                int y = first == null ? (second == null ? 0 : -2147483647) : first.MM((XMd)second, _context);
                return y;
            }
        }
    }


    ///////////////////////////////////////////////////////////////////////////
    internal class Xoa : XoH<XMz, Xob>, Xoj, Xou<XMz, Xob> {
    ///////////////////////////////////////////////////////////////////////////

    public Xoa(Xoe context) : base(context) {
    }

    /// <summary>
    /// Null keys are stored under the shared sentinel. The first value stored for a key is kept,
    /// and later calls for the same key are ignored.
    /// </summary>
    public void MZ(XMz lhs, Xob xrc) {
        if(lhs == null) {
            lhs = _pseudoNull;
        }

        if(!ContainsKey(lhs)) {
            Add(lhs, xrc);
        }
    }

    /// <summary>
    /// Null keys look up the sentinel. Returns null when the key is absent.
    /// </summary>
    public Xob wZ(XMz lhs) {
        if(lhs == null) {
            lhs = _pseudoNull;
        }
        
        Xob result = !ContainsKey(lhs) ? null : TQ(lhs);
        return result;
    }

    /// <summary>
    /// A null list clears the whole cache; otherwise only the listed keys are removed. Null entries
    /// in the list are not mapped to the sentinel.
    /// </summary>
    public void eL(PjN<XMz> depCols) {
        if(depCols == null) {
            Clear();
            return;
        }
            
        XMz depCol;
        lXr<XMz> i = depCols.n();
        try {
            while(i.MoveNext()) {
                depCol = i.get_Current();
                Remove(depCol);
            }
        } finally {
            if(i != null) {
                ((IDisposable)i).Dispose();
            }
        }
    }

    public bool DT() {
        bool isEmpty = (Count == 0);
        return isEmpty;
    }
    
    /// <summary>
    /// Shared by every instance, so null keys from any cache share this one key object.
    /// </summary>
    private static XjF _pseudoNull = new CV();

    private sealed class CV : XjF {
        public CV () : base("pseudonull", null) {}
        
        /// <summary>
        /// Always 0, so every sentinel instance hashes alike.
        /// </summary>
        public override int GetHashCode() {
            int ct = 0;
            return ct;
        }
    }
    }


    ///////////////////////////////////////////////////////////////////////////
    internal class Xoo : XMj, Xob, XMM {
    ///////////////////////////////////////////////////////////////////////////
    private bool _isIndependent;
    private XMz _column;

    /// <summary>
    /// Records whether the row is independent and which column it belongs to; De can later mark it
    /// dependent.
    /// </summary>
    public Xoo(int ad, bool wi, XMz h) : base(ad) {
        this._isIndependent = wi;
        this._column = h;
    }

    // copy ctor
    private Xoo(Xoo src) : base((XMM)src) {
        this._isIndependent = src._isIndependent;
        this._column = src._column;
    }

    public bool Dw() {
        bool wi = this._isIndependent; return wi;
    }

    /// <summary>
    /// Once cleared, the flag cannot be set back to true.
    /// </summary>
    public void De() {
        this._isIndependent = false;
    }

    public XMz DQ() {
        XMz h = this._column; return h;
    }

    /// <summary>
    /// Clones through the private copy constructor, which shares the column reference.
    /// </summary>
    protected override XMj ew() {
        XMj g = new Xoo(this);
        return g;
    }
    }

    ///////////////////////////////////////////////////////////////////////////
    internal sealed class XoQ : System.Collections.Generic.HashSet<XMM> {
    ///////////////////////////////////////////////////////////////////////////

    private Xoe _context;

    /// <summary>
    /// Whether rows count as duplicates depends on XMM's equality and hash code.
    /// </summary>
    public XoQ(Xoe context) {
        this._context = context;
    }

    /// <summary>
    /// With repeats null, the row is presized with v and takes every column. Otherwise column i is
    /// kept when it lies past the end of repeats or repeats[i] is non-zero. Example: three columns
    /// with repeats {1, 0} keep columns 0 and 2.
    /// </summary>
    private XMe X(kt results, int[] repeats) {
        Pzi[] colDesc = results.xA();
        XMe ro = new XMe(this._context);
        if(repeats == null) {
            ro.v(colDesc.Length);
        }

        XMP sg;
        XMe bom;
        int i = 0;
        while(i < colDesc.Length) {
            if(repeats == null || i >= repeats.Length || repeats[i] != 0) {
                sg = new XMl(results.xu(i), colDesc[i].U(), this._context.fu());
                ro.AQ(sg);
            }
            ++i;
        }

        bom = ro;
        return bom;
    }

    /// <summary>
    /// Reports whether the row was new, judged by the set's size growing after Add.
    /// </summary>
    private bool X(XMe ro) {
        int len = Count;
        Add(ro);
        bool q9 = len < Count;
        return q9;
    }

    /// <summary>
    /// Builds the full row without adding it to the set.
    /// </summary>
    internal XMM k(kt results) {
        XMM vj = X(results, null);
        return vj;
    }

    /// <summary>
    /// Adds the filtered row to detect duplicates on that column subset. A new row is returned as
    /// the full row (rebuilt when repeats is given), and a duplicate yields null.
    /// </summary>
    internal XMM k(kt results, int[] repeats) {
        XMe ro = X(results, repeats);
        XMM vj = X(ro) ? repeats == null ? ro : X(results, null) : null;
        return vj;
    }
    
    /// <summary>
    /// An XMe goes straight into the set; any other XMM is copied item by item into a new XMe
    /// first. Returns whether the row was new.
    /// </summary>
    internal bool y(XMM e) {
        XMe ro;

        if(e is XMe) { // direct transfer; no replication needed
            ro = (XMe)e;
        } else {
            ro = new XMe(this._context);
            using(System.Collections.Generic.IEnumerator<XMP> l1 = e.GetEnumerator()) {
                while(l1.MoveNext()) {
                    XMP we = l1.Current;
                    ro.Add(we);
                }
            }
        }
        
        bool q9 = X(ro);
        return q9;
    }
    }


    ///////////////////////////////////////////////////////////////////////////
    internal class Xow : System.Collections.Generic.IComparer<string> {
    ///////////////////////////////////////////////////////////////////////////
    public int Compare(string a, string b) {
        // Case-insensitive comparison under the current culture.
        int c = string.Compare(a, b, true);
        return c;
    }

    }
}
