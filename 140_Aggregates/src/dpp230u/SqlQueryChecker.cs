/*
 * Checks that the table qualifiers on column references in a parsed statement tree point at tables
 * that are in scope, and defines several of the statement node types being checked.
 * SqlQueryChecker and SqlTableRelationChecker are GEq visitors: nodes accept them through yI,
 * which calls back into the yw overloads. A check first fills a list of GXr tables using a GhG
 * collector and then runs a checker that holds that list. Nested statements get a copied or fresh
 * list, so their tables never leak into the caller's list. Any failure is rethrown as rB or GmC.s
 * errors. GTz holds state shared by statement nodes; GXd, GXB and GXU build on it, and GXG reads
 * its settings from a token stream.
 */
namespace dpp230u
{
    using System;

    /// <summary>
    /// Visitor that checks each column's qualifier against the tables in outerScopes and walks
    /// scope chains to check each join condition against the tables to its left and its own tables.
    /// </summary>
    internal sealed class SqlQueryChecker : GEq
    {
        /// <summary>
        /// The list is kept by reference: it is what unnested column references resolve against,
        /// and nested statements start from a copy of it.
        /// </summary>
        public SqlQueryChecker(GOn<GXr> scopes)
        {
            this.outerScopes = scopes;
        }

        /// <summary>
        /// Checks a scope chain. The head scope's tables are gathered into a local list. While
        /// scope.Gq() holds, scope.i() gives a GFJ whose k.n() is collected into its own list. If
        /// the GFJ has a k.p(), that is checked with tables first and joinedTables second, and then
        /// k.n() becomes the current scope. For a chain A, B, C, the condition of B sees A's tables
        /// and then B's, and the condition of C sees A's and B's tables and then C's.
        /// </summary>
        public void yw(GXr scope)
        {
            // A fresh list, so the tables gathered for this chain stay separate from outerScopes
            // and from the caller.
            GOn<GXr> tables = new GOn<GXr>();
            GhG collector = new GhG(tables, new GXX());

            // Derived content of the head scope is checked on its own before any of its tables are
            // gathered here.
            SqlTableRelationChecker.CheckScope(scope);

            try
            {
                scope.yI(collector);
            }
            catch (System.Exception r)
            {
                // Every exception type is rewrapped, including rB and GmC.s errors thrown by the
                // nested checks, and the message comes from YW.qI.
                throw new rB("SqlQueryChecker", YW.qI(r));
            }

            GFJ k;

            while (scope.Gq())
            {
                k = scope.i();

                // Each join gets its own list, so the relation checker can tell the tables already
                // seen from the ones this join adds.
                GOn<GXr> joinedTables = new GOn<GXr>();
                GhG joinedCollector = new GhG(joinedTables, new GXX());

                try
                {
                    k.n().yI(joinedCollector);
                }
                catch (System.Exception r)
                {
                    throw new rB("SqlQueryChecker", YW.qI(r));
                }

                // A join with no condition skips the relation check, but its scope is still
                // checked and collected.
                if (k.p() != null)
                {
                    // The argument order sets the lookup order: CheckQualifier searches the first
                    // list before the second.
                    SqlTableRelationChecker relationChecker = new SqlTableRelationChecker(tables, joinedTables);

                    try
                    {
                        k.p().yI(relationChecker);
                    }
                    catch (System.Exception r)
                    {
                        throw new rB("SqlQueryChecker", YW.qI(r));
                    }
                }

                // Advancing here makes the next scope.Gq() and scope.i() read from the joined
                // scope, so the loop follows the chain one link per round.
                scope = k.n();
                SqlTableRelationChecker.CheckScope(scope);

                // This runs only after the condition check, so a condition never sees tables from
                // its own join through the first list; later joins receive these tables through
                // tables.
                tables.V(joinedTables);
            }
        }

        /// <summary>
        /// Statement nodes themselves trigger no check; their parts are visited separately through
        /// their yI.
        /// </summary>
        public void yw(GOU node)
        {
        }

        /// <summary>
        /// Checks one column reference according to its runtime type. A GXW carries a nested
        /// statement, which is checked against a copy of outerScopes plus its own tables. A GFE
        /// carries a list of operands, and a GTq carries up to two operands; each of these is
        /// passed to CheckOperand. Any other column goes straight to CheckQualifier using only
        /// outerScopes.
        /// </summary>
        public void yw(GOT column)
        {
            GOn<GXr> k;
            GhG l;
            GTz m;

            GOn<GOF> v;

            if (column is GXW)
            {
                // The copy from oN keeps tables added by the nested statement's collector out of
                // this checker's list, while the nested statement can still resolve outer tables.
                k = (GOn<GXr>)this.outerScopes.oN();
                l = new GhG(k, new GXT());
                m = ((GXp)column.Pe()).m();

                try
                {
                    // The collection must run first: the nested checker holds k and needs the
                    // nested statement's own tables already in it.
                    m.yI(l);
                    m.yI(new SqlQueryChecker(k));
                }
                catch (System.Exception r)
                {
                    throw new rB("SqlQueryChecker", YW.qI(r));
                }
            }
            else if (column is GFE)
            {
                // Each operand in the list is checked in order, and the first failure stops the
                // loop.
                v = ((GFE)column).J();

                GOE<GOF> items = v.T();
                try
                {
                    while (items.MoveNext())
                    {
                        this.CheckOperand(items.Current);
                    }
                }
                finally
                {
                    if (items != null)
                    {
                        ((IDisposable)items).Dispose();
                    }
                }
            }
            else if (column is GTq)
            {
                // Both operands are optional; a null one is simply skipped.
                GTE gte = (GTE)column.Pe();

                if (gte.d() != null)
                {
                    this.CheckOperand(gte.d());
                }

                if (gte.E() != null)
                {
                    this.CheckOperand(gte.E());
                }
            }
            else
            {
                // Passing null as the second list means only outerScopes is searched.
                CheckQualifier(column, this.outerScopes, null);
            }
        }

        /// <summary>
        /// Only GFG conditions are checked, and only those sides that are GOT column references.
        /// Other side types and other condition types are passed over without any check.
        /// </summary>
        public void yw(GOJ condition)
        {
            GFG je;

            if (condition is GFG)
            {
                je = (GFG)condition;

                if (je.q() is GOT)
                {
                    yw((GOT)je.q());
                }

                if (je.W() is GOT)
                {
                    yw((GOT)je.W());
                }
            }
        }

        /// <summary>
        /// GOm items trigger no check in this visitor.
        /// </summary>
        public void yw(GOm item)
        {
        }

        /// <summary>
        /// Resolves the column's qualifier and enforces the qualifier rules. An unqualified column
        /// (Pb() null) passes. The lookup uses tables first and then outerTables, and no match
        /// throws. For a matched table whose Gk() is true, the qualifier must equal the table's R()
        /// under YW.QK, and both c() and J() of the qualifier must pass YW.AW. Example: if a Gk()
        /// table has F() "t" and R() "x", qualifier "x" passes, while qualifier "t" is found by
        /// FindTable's third pass and then fails the R() comparison.
        /// </summary>
        public static void CheckQualifier(GOT column, GOn<GXr> tables, GOn<GXr> outerTables)
        {
            if (column.Pb() == null)
            {
                return;
            }

            string alias = column.Pb().R();
            GXr table = null;

            // Either list may be null; a null list is skipped, and if both are null the lookup
            // ends with the no-table error.
            if (tables != null)
            {
                table = FindTable(alias, tables);
            }

            if (table == null && outerTables != null)
            {
                table = FindTable(alias, outerTables);
            }

            GXr qualifier = column.Pb();
            string qualifierName = qualifier.R();

            if (table == null)
            {
                throw GmC.s("SqlQueryChecker",
                        "No table found with the alias '{0}'.",
                        new object[] { qualifierName });
            }

            // This rule is checked only for Gk() tables; a table found without Gk() is accepted as
            // soon as it is found.
            if (table.Gk())
            {
                if (!YW.QK(table.R(), qualifierName))
                {
                    throw GmC.s("SqlQueryChecker",
                            "The {0} qualifier is invalid because an alias is specified for the {1} table.",
                            new object[] { column.E(), table.E() });
                }

                if (!(YW.AW(qualifier.c()) && YW.AW(qualifier.J())))
                {
                    throw GmC.s("SqlQueryChecker",
                            "The {0} qualifier is invalid because it has extra identifiers before the table alias identifier.",
                            new object[] { column.E() });
                }
            }
        }

        /// <summary>
        /// Finds the table for a qualifier in three passes. The first pass keeps the last non-Gk
        /// table whose F() matches under YW.Qr. The second keeps the last Gk table whose R()
        /// matches. If neither finds a table, the third pass returns the first table whose F() or
        /// R() matches, regardless of Gk. It returns null when nothing matches, including for an
        /// empty list.
        /// </summary>
        private static GXr FindTable(string alias, GOn<GXr> tables)
        {
            GXr byName = null;
            GOE<GXr> items = tables.T();
            try
            {
                while (items.MoveNext())
                {
                    GXr table = items.Current;

                    // There is no break, so a later match overwrites an earlier one and the last
                    // matching table wins.
                    if (!table.Gk() && YW.Qr(alias, table.F()))
                    {
                        byName = table;
                    }
                }
            }
            finally
            {
                if (items != null)
                {
                    ((IDisposable)items).Dispose();
                }
            }

            GXr byAlias = null;
            items = tables.T();
            try
            {
                while (items.MoveNext())
                {
                    GXr table = items.Current;

                    if (table.Gk() && YW.Qr(alias, table.R()))
                    {
                        byAlias = table;
                    }
                }
            }
            finally
            {
                if (items != null)
                {
                    ((IDisposable)items).Dispose();
                }
            }

            // A name match on a table without Gk takes priority over an R() match on a Gk table.
            if (byName != null)
            {
                return byName;
            }

            if (byAlias != null)
            {
                return byAlias;
            }

            // This pass is reached only when the first two fail. It can return a Gk table matched
            // by F(), which CheckQualifier then rejects with the alias error, or a non-Gk table
            // matched by R().
            items = tables.T();
            try
            {
                while (items.MoveNext())
                {
                    GXr table = items.Current;

                    if (YW.Qr(alias, table.F()))
                    {
                        return table;
                    }

                    if (YW.Qr(alias, table.R()))
                    {
                        return table;
                    }
                }
            }
            finally
            {
                if (items != null)
                {
                    ((IDisposable)items).Dispose();
                }
            }

            return null;
        }

        /// <summary>
        /// Sends GOT operands to the column check and GFG operands to the condition check; operands
        /// of any other type are not examined.
        /// </summary>
        private void CheckOperand(GOF operand)
        {
            if (operand is GOT)
            {
                yw((GOT)operand);
            }
            else if (operand is GFG)
            {
                yw((GOJ)operand);
            }
        }

        #region Members

        /// <summary>
        /// The tables that unnested column qualifiers must resolve against; it may grow while a
        /// nested collector runs only when it is a copy.
        /// </summary>
        private readonly GOn<GXr> outerScopes;

        #endregion
    }

    /// <summary>
    /// Visitor used for join conditions: it checks GFG comparisons whose sides are both columns
    /// against the tables before the join, then against the join's own tables. It also provides
    /// CheckScope for content nested in a scope.
    /// </summary>
    internal sealed class SqlTableRelationChecker : GEq
    {
        /// <summary>
        /// t is searched first and p second by CheckQualifier.
        /// </summary>
        public SqlTableRelationChecker(GOn<GXr> t, GOn<GXr> p)
        {
            outerTables = t;
            innerTables = p;
        }

        public void yw(GXr scope)
        {
        }

        public void yw(GOU node)
        {
        }

        public void yw(GOT column)
        {
        }

        /// <summary>
        /// A comparison is checked only when both sides are GOT; a comparison of a column with any
        /// other operand passes without a check.
        /// </summary>
        public void yw(GOJ condition)
        {
            if (condition is GFG)
            {
                GFG comparison = (GFG)condition;

                if (comparison.q() is GOT && comparison.W() is GOT)
                {
                    GOT left = (GOT)comparison.q();
                    GOT right = (GOT)comparison.W();

                    SqlQueryChecker.CheckQualifier(left, this.outerTables, innerTables);
                    SqlQueryChecker.CheckQualifier(right, this.outerTables, innerTables);
                }
            }
        }

        public void yw(GOm item)
        {
        }

        /// <summary>
        /// Checks what a scope wraps. If q.GF() holds, the GTz from q.W() is checked as a
        /// statement. Otherwise, if q.GR() holds, the GXr from q.Y() is placed in a synthetic GXd
        /// so it goes through the same statement check. A scope matching neither branch is not
        /// checked. Errors are rewrapped as rB from "SqlTableRelationChecker".
        /// </summary>
        public static void CheckScope(
            GXr q)
            {
                if (q.GF())
                {
                    GTz f = q.W();
                    try
                    {
                        CheckStatement(f);
                    }
                    catch (System.Exception e)
                    {
                        throw new rB("SqlTableRelationChecker",
                                YW.qI(e));
                    }
                }
                else if (q.GR())
                {
                    GXr r = q.Y();
                    try
                    {
                    GOn<GOT> f = new GOn<GOT>();

                    // The synthetic statement has one GXm in its column list, no where or having
                    // condition, empty grouping, order and select lists, and r as its single
                    // scope.
                    f.Add(new GXm());

                    GXd k = new GXd(f, null, null,
                            new GOn<GTF>(),
                            new GOn<GOF>(),
                            false, r,
                            new GOn<GXs>(), false, null, null, false, null);
                    CheckStatement(k);
                    }
                    catch (System.Exception e)
                    {
                    throw new rB("SqlTableRelationChecker",
                            YW.qI(e));
                    }
                }
            }

        /// <summary>
        /// Checks a statement in isolation. Its own tables are collected into a new list through
        /// GhG and GXT, and then a SqlQueryChecker over that list visits it. No enclosing tables
        /// are included, so qualifiers inside can resolve only to this statement's own tables.
        /// Collection must come before the check because the checker keeps the list by reference.
        /// </summary>
        private static void CheckStatement(GTz b)
        {
                GOn<GXr> l = new GOn<GXr>();
                GhG k = new GhG(l, new GXT());

                b.yI(k);
                b.yI(new SqlQueryChecker(l));
        }

        #region Members

        private readonly GOn<GXr> outerTables;
        private readonly GOn<GXr> innerTables;

        #endregion
    }

    /// <summary>
    /// Base class for statement nodes. It holds shared expression fields and flags, and gives
    /// default answers for grouping, joins, ordering and the select flag, which subclasses
    /// override. Df copies these fields when a node is cloned.
    /// </summary>
    public abstract class GTz : GOU
    {
        protected GTz(Em e)
            : base(e)
        {
        }

        protected GOF C;
        protected GOF can;
        protected GOF cao;
        protected GXI caq;
        protected GOF car;
        protected GTn cas;

        public abstract void DK(GOn<GTF> p);

        public abstract GOn<GTF> PG();

        protected bool cap = false;

        /// <summary>
        /// The defaults report false for the flags and return a new empty list on each call. Adding
        /// items to a list returned by PD or Po therefore has no effect on the node here.
        /// </summary>
        public virtual bool Py()
        {
            bool flag = false;
            return flag;
        }

        public virtual void De(bool flag)
        {

        }

        public virtual GOn<GFJ> PD()
        {
            GOn<GFJ> goa = new GOn<GFJ>();
            return goa;
        }

        public virtual GOn<GOF> Po()
        {
            GOn<GOF> goa = new GOn<GOF>();
            return goa;
        }

        public virtual bool PP()
        {
            bool flag = false;
            return flag;
        }

        public void V(bool p)
        {
            this.cap = p;
        }

        public bool V()
        {
            bool flag = this.cap;
            return flag;
        }

        public void c(GOF gof)
        {
            this.can = gof;
        }

        public GOF k()
        {
            GOF gof = this.can;
            return gof;
        }

        public void g(GOF gof)
        {
            this.C = gof;
        }

        public GOF F()
        {
            GOF gof = this.C;
            return gof;
        }

        public void q(GOF p)
        {
            this.car = p;
        }

        public GOF R()
        {
            GOF result = this.car;
            return result;
        }

        /// <summary>
        /// Returns can.oz().E(-1), with -1 also passed to E. It returns -1 when can is null or when
        /// that call throws any exception.
        /// </summary>
        public int p()
        {
            int num = -1;
            try
            {
                if (this.can != null)
                {
                    return this.can.oz().E(num);
                }
            }
            catch (System.Exception)
            {
            }
            return num;
        }

        /// <summary>
        /// Works like p() but reads C: it returns -1 for a null C or for any exception.
        /// </summary>
        public int T()
        {
            int num = -1;
            try
            {
                if (this.C != null)
                {
                    return this.C.oz().E(num);
                }
            }
            catch (System.Exception)
            {
            }
            return num;
        }

        public GXI U()
        {
            GXI gXI = this.caq;
            return gXI;
        }

        public void O(GXI p)
        {
            this.caq = p;
        }

        /// <summary>
        /// Result of Gsm.s over the node's oS() list.
        /// </summary>
        public bool H()
        {
            bool flag = Gsm.s(this.oS());
            return flag;
        }

        public void p(GTn p)
        {
            this.cas = p;
        }

        public GTn J()
        {
            GTn gTn = this.cas;
            return gTn;
        }

        /// <summary>
        /// cao is replaced by the result of its own oN(); the other fields are assigned as they
        /// are, so the copy and the source share those objects.
        /// </summary>
        protected override void Df(GOU e)
        {
            base.Df(e);
            GTz gTz = (GTz)e;
            this.C = gTz.C;
            this.can = gTz.can;
            this.cao = ((gTz.cao == null) ? null : ((GOF)gTz.cao.oN()));
            this.cap = gTz.cap;
            this.caq = gTz.caq;
            this.car = gTz.car;
            this.cas = gTz.cas;
        }
    }

    /// <summary>
    /// Node whose settings are read from a GXl token stream when it is built. Each instance sets at
    /// most one of its four settings. Its yI does nothing, so visitors never see it.
    /// </summary>
    public class GXG : GOU
    {
        public GXG(GXl q, Em p)
            : base(p)
        {
            this.A(q);
        }

        private GXG(Em e)
            : base(e)
        {
        }


        /// <summary>
        /// Reads the settings. The first q.l() moves past a leading token. The token from q.Y()
        /// then picks one branch, and each branch calls q.l() before reading further. CONNECTION
        /// must be followed by SCHEMA CACHE, SCHEMA by CACHE, and MAX by CONNECTIONS and an
        /// integer. Any other token is stored in target and must be followed by a state where q.m()
        /// is true. Example: after the leading token, SCHEMA CACHE sets schemaCache to true and
        /// leaves target null and maxConnections at -1.
        /// </summary>
        public void A(GXl q)
        {
            q.l();

            GXK k = q.Y();
            if (k.n("CONNECTION"))
            {
                q.l();
                q.l("SCHEMA");
                q.l("CACHE");
                this.connectionSchemaCache = true;
            }
            else if (k.n("SCHEMA"))
            {
                q.l();
                q.l("CACHE");
                this.schemaCache = true;
            }
            else if (k.n("MAX"))
            {
                q.l();
                q.l("CONNECTIONS");
                // Any failure in reading or parsing the number becomes a syntax error that names
                // k.cbd. If q.l() itself throws, k is still the earlier token.
                try
                {
                    k = q.l();
                    this.maxConnections = int.Parse(k.cbd);
                }
                catch (System.Exception)
                {
                    throw q.Y(GmC.c(
                            "Syntax error near [{0}]. Expected an integer value.",
                            new object[] { k.cbd }));
                }
            }
            else
            {
                q.l();
                this.target = k.cbd;

                // Extra input after the target token is rejected, and the error names the target
                // token.
                if (!q.m())
                {
                    throw q.Y(GmC.c(
                            "Syntax error near [{0}]",
                            new object[] { k.cbd }));
                }
            }
        }


        public bool l()
        {
            bool flag = this.schemaCache;
            return flag;
        }

        public bool i()
        {
            bool flag = this.connectionSchemaCache;
            return flag;
        }

        public string k()
        {
            string s = this.target;
            return s;
        }

        public int p()
        {
            int num = this.maxConnections;
            return num;
        }

        /// <summary>
        /// Uses the private constructor with a null Em and then copies all four settings through
        /// Df.
        /// </summary>
        public override object oN()
        {
            GXG gxg = new GXG((Em)null);

            gxg.Df(this);
            object o = gxg;

            return o;
        }

        protected override void Df(GOU e)
        {
            base.Df(e);
            GXG gxg = (GXG)e;
            this.schemaCache = gxg.schemaCache;
            this.connectionSchemaCache = gxg.connectionSchemaCache;
            this.target = gxg.target;
            this.maxConnections = gxg.maxConnections;
        }

        /// <summary>
        /// Does nothing, so not even yw(GOU) is called for this node.
        /// </summary>
        public override void yI(GEq e)
        {
        }

        #region Members

        /// <summary>
        /// Unset values are false, null and -1; p() returns -1 when MAX CONNECTIONS was not given.
        /// </summary>
        private bool schemaCache = false;
        private bool connectionSchemaCache = false;
        private string target = null;
        private int maxConnections = -1;

        #endregion
    }

    /// <summary>
    /// Statement node with a column list, where and having conditions, grouping, order items, a
    /// list of scopes and the joins derived from the first scope. The joins list is always rebuilt
    /// through Gsm.tS whenever the first scope is replaced or copied.
    /// </summary>
    internal class GXd : GTz
    {
        #region Members

        /// <summary>
        /// The statement's column references; yI visits each one and oS exposes them.
        /// </summary>
        private GOn<GOT> tables;
        private GOJ whereCondition;
        private GOJ having;
        private GOn<GTF> groupingExpr = new GOn<GTF>();
        private GOn<GOF> orderItems = new GOn<GOF>();
        /// <summary>
        /// The first entry is the primary scope: oM returns it and the joins are derived from it.
        /// </summary>
        private GOn<GXr> scopes = new GOn<GXr>();
        private GOn<GFJ> joins = new GOn<GFJ>();
        private bool selectFlag = false;
        private bool orderFlag = false;

        #endregion

        public GXd(Em e)
            : base(e)
        { }

        public GXd(Em e, int j)
            : base(e)
        {
            byw = j;
        }

        /// <summary>
        /// Takes a scope list: byu becomes its first element, and the joins are filled from it by
        /// Gsm.tS.
        /// </summary>
        public GXd(
            GOn<GOT> tables,
            GOJ whereCondition,
            GOJ some,
            GOn<GTF> groupingExpr,
            GOn<GOF> cruster,
            bool orderFlag,
            GOn<GXr> scos,
            GOn<GXs> someSelectLists,
            bool plack,
            GOF meter,
            GOF fire,
            bool bar,
            Em e)
            : base(e)
        {
        this.tables = tables;
        this.whereCondition = whereCondition;

        this.having = some;

        this.groupingExpr = groupingExpr;
        this.orderItems = cruster;
        this.orderFlag = orderFlag;

        this.scopes = scos;
        byv = someSelectLists;

        byu = scos.c(0);
        this.selectFlag = plack;

        C = meter;
        can = fire;
        cap = bar;

        Gsm.tS(this.joins, byu);
        }

        /// <summary>
        /// Takes a single scope: it becomes byu and the only entry in scopes, and the joins are
        /// filled from it.
        /// </summary>
        public GXd(
            GOn<GOT> tables,
            GOJ whereCondition,
            GOJ having,
            GOn<GTF> groupingExpr,
            GOn<GOF> cruster,
            bool orderFlag,
            GXr scope,
            GOn<GXs> abos,
            bool plac,
            GOF baby,
            GOF baz,
            bool rab,
            Em e)
            : base(e)
        {
        this.tables = tables;

        this.whereCondition = whereCondition;

        this.having = having;

        this.groupingExpr = groupingExpr;
        this.orderItems = cruster;
        this.orderFlag = orderFlag;

        byu = scope;
        this.scopes.Add(scope);

        byv = abos;

        this.selectFlag = plac;

        C = baby;
        can = baz;
        cap = rab;

        Gsm.tS(this.joins, byu);
        }

        /// <summary>
        /// Visits in a fixed order: the node itself, then each column, each scope, the byx items,
        /// having, order items, where, and grouping expressions. Order items are visited only when
        /// they are GOT, and grouping entries only when their X() is GOT. A null having, order
        /// list, where or grouping list is skipped. With SqlQueryChecker, the scope visits run the
        /// join checks, and the column visits run the qualifier checks.
        /// </summary>
        public override void yI(GEq e)
        {
            e.yw((GOU)this);

            GOE<GOT> tableItems = this.tables.T();
            try
            {
                while (tableItems.MoveNext())
                {
                    tableItems.Current.yI(e);
                }
            }
            finally
            {
                if (tableItems != null)
                {
                    ((IDisposable)tableItems).Dispose();
                }
            }

            GOE<GXr> scopeItems = this.scopes.T();
            try
            {
                while (scopeItems.MoveNext())
                {
                    scopeItems.Current.yI(e);
                }
            }
            finally
            {
                if (scopeItems != null)
                {
                    ((IDisposable)scopeItems).Dispose();
                }
            }

            if (byx != null)
            {
                GOE<GOm> extraItems = byx.T();
                try
                {
                    while (extraItems.MoveNext())
                    {
                        extraItems.Current.yI(e);
                    }
                }
                finally
                {
                    if (extraItems != null)
                    {
                        ((IDisposable)extraItems).Dispose();
                    }
                }
            }
            if (this.having != null)
            {
                this.having.yI(e);
            }

            if (this.orderItems != null)
            {
                GOE<GOF> K = this.orderItems.T();
                try
                {
                    while (K.MoveNext())
                    {
                        GOF P = K.Current;

                        if (P is GOT)
                        {
                            ((GOT)P).yI(e);
                        }
                    }
                }
                finally
                {
                    if (K != null)
                    {
                        ((IDisposable)K).Dispose();
                    }
                }
            }

            if (this.whereCondition != null)
            {
                this.whereCondition.yI(e);
            }

            if (this.groupingExpr != null)
            {
                GOE<GTF> N = this.groupingExpr.T();
                try
                {
                    while (N.MoveNext())
                    {
                        GTF n = N.Current;

                        if (n.X() is GOT)
                        {
                            ((GOT)n.X()).yI(e);
                        }
                    }
                }
                finally
                {
                    if (N != null)
                    {
                        ((IDisposable)N).Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Never returns null: a null column list yields a new empty list, which is not stored.
        /// </summary>
        public override GOn<GOT> oS()
        {
            GOn<GOT> goa;
            if (this.tables == null)
            {
                goa = new GOn<GOT>();
            }
            else
            {
                goa = this.tables;
            }
            return goa;
        }

        public override GOJ oa()
        {
            GOJ gOJ = this.having;
            return gOJ;
        }

        public override void yv(GOJ p)
        {
            this.having = p;
        }

        public override bool Py()
        {
            bool flag = this.selectFlag;
            return flag;
        }

        public override void De(bool p)
        {
            this.selectFlag = p;
        }

        /// <summary>
        /// Prefers the first scope and falls back to byu when scopes is null or empty.
        /// </summary>
        public override GXr oM()
        {
            GXr result;
            if (this.scopes != null && this.scopes.B() > 0)
            {
                result = this.scopes.c(0);
            }
            else
            {
                result = this.byu;
            }
            return result;
        }

        public override GOn<GOF> Po()
        {
            GOn<GOF> goa = this.orderItems;
            return goa;
        }

        public override bool PP()
        {
            bool flag = this.orderFlag;
            return flag;
        }

        public override void DK(GOn<GTF> goa)
        {
            this.groupingExpr = goa;
        }

        public override GOn<GTF> PG()
        {
            GOn<GTF> goa = this.groupingExpr;
            return goa;
        }

        /// <summary>
        /// Resolves a name to a scope. The base result is returned when YW.AW(p) holds and the base
        /// found something. Otherwise the search starts from oM(), then each scope in J(), then
        /// each join's n(), and stops at the first exact R() match. If there is no exact match, the
        /// first F() match found on the way is returned, or null. Example: if oM() has F() "t" and
        /// the second scope has R() "t", the second scope wins.
        /// </summary>
        public override GXr yz(string p)
        {
            GXr gXr = base.yz(p);

            if (YW.AW(p) && gXr != null)
            {
                return gXr;
            }

            // x[0] holds an R() match, which ends the search, and x[1] holds an F() fallback. The
            // same array is shared across all the FindMatch calls.
            GXr[] x = new GXr[2];
            this.FindMatch(this.oM(), p, x);

            if (x[0] == null && this.J() != null)
            {
                GOE<GXr> X0 = this.J().T();
                try
                {
                    while (X0.MoveNext())
                    {
                        GXr gxr0 = X0.Current;

                        this.FindMatch(gxr0, p, x);

                        if (x[0] != null)
                        {
                            break;
                        }
                    }
                }
                finally
                {
                    if (X0 != null)
                    {
                        ((IDisposable)X0).Dispose();
                    }
                }
            }

            if (x[0] == null && this.PD() != null)
            {
                GOE<GFJ> S = this.PD().T();
                try
                {
                    while (S.MoveNext())
                    {
                        GFJ join = S.Current;

                        this.FindMatch(join.n(), p, x);

                        if (x[0] != null)
                        {
                            break;
                        }
                    }
                }
                finally
                {
                    if (S != null)
                    {
                        ((IDisposable)S).Dispose();
                    }
                }
            }

            if (x[0] != null)
            {
                return x[0];
            }
            else
            {
                return x[1];
            }
        }

        /// <summary>
        /// Walks one chain, moving on through gxr.i().n() while gxr.Gq() holds. At each step it
        /// tests gxr and then gxr.Y(). An R() match is stored in x[0] and ends the walk. An F()
        /// match on gxr is stored in x[1] only if it is empty, but an F() match on gxr.Y()
        /// overwrites x[1].
        /// </summary>
        private void FindMatch(GXr gxr, string s, GXr[] x)
        {
            while (gxr != null)
            {
                if (YW.QK(s, gxr.R()))
                {
                    x[0] = gxr;
                    return;
                }
                if (x[1] == null && YW.QK(s, gxr.F()))
                {
                    x[1] = gxr;
                }
                if (gxr.Y() != null)
                {
                    GXr gXr = gxr.Y();
                    if (YW.QK(s, gXr.R()))
                    {
                        x[0] = gxr.Y();
                        return;
                    }
                    if (YW.QK(s, gXr.F()))
                    {
                        x[1] = gxr.Y();
                    }
                }

                if (gxr.Gq())
                {
                    gxr = gxr.i().n();
                }
                else
                {
                    gxr = null;
                }
            }
        }

        public override GOn<GFJ> PD()
        {
            GOn<GFJ> goa = this.joins;
            return goa;
        }

        public override bool oI()
        {
            bool result = Gsm.B(this);
            return result;
        }

        public void n(GXr gxr)
        {
            this.scopes.Add(gxr);
        }

        /// <summary>
        /// Adds a condition to having: the first one is stored as is, and later ones are joined to
        /// the existing condition with GTB.And through GOz.
        /// </summary>
        public override void yx(GOJ q)
        {
            if (this.having == null)
            {
                this.having = q;
            }
            else
            {
                this.having = new GOz(this.having, GTB.And, q);
            }
        }

        public GOn<GXr> J()
        {
            GOn<GXr> goa = this.scopes;
            return goa;
        }

        /// <summary>
        /// Replaces the scope list and resets byu, byt and the joins from its first element. For an
        /// empty list, byu and byt become null, and Gsm.tS is called with null.
        /// </summary>
        public void V(GOn<GXr> goa)
        {
            this.scopes = goa;

            if (this.scopes.B() > 0)
            {
                this.byu = this.scopes.c(0);
                this.byt = ((this.byu != null)
                        ? this.byu.F() : null);
            }
            else
            {
                this.byu = null;
                this.byt = null;
            }
            this.joins.Clear();
            Gsm.tS(this.joins, this.byu);
        }

        /// <summary>
        /// Sets p as the primary scope: it is added to an empty list, or otherwise passed to
        /// scopes.k(0, p). byu, byt and the joins then follow p.
        /// </summary>
        public override void Db(GXr p)
        {
            if (this.scopes.B() == 0)
            {
                this.scopes.Add(p);
            }
            else
            {
                this.scopes.k(0, p);
            }

            this.byu = p;
            this.byt = ((p != null) ? p.F() : null);
            this.joins.Clear();
            Gsm.tS(this.joins, this.byu);
        }

        public GOJ X()
        {
            GOJ gOJ = this.whereCondition;
            return gOJ;
        }

        public override void yh(GOn<GOT> goa)
        {
            this.tables = goa;
        }

        public void X(GOJ p)
        {
            this.whereCondition = p;
        }

        public void g(GOn<GOm> p)
        {
            this.byx = p;
        }

        /// <summary>
        /// Sets the order items and the order flag together, so PP and Po always change as a pair.
        /// </summary>
        public void i(GOn<GOF> p, bool p_1)
        {
            this.orderFlag = p_1;
            this.orderItems = p;
        }

        public override object oN()
        {
            GXd gXd = new GXd((Em)null);
            gXd.Df(this);

            object result = gXd;
            return result;
        }

        /// <summary>
        /// The collections and conditions are replaced by their oN() results. joins is not copied
        /// but rebuilt from the copied first scope, so the copy's joins come from its own scopes.
        /// If the source had no joins list, the copy's joins stay null and are not rebuilt.
        /// </summary>
        protected override void Df(GOU e)
        {
            base.Df(e);
            GXd gXd = (GXd)e;

            this.tables = ((gXd.tables == null) ? null : ((GOn<GOT>)gXd.tables.oN()));
            this.whereCondition = ((gXd.whereCondition == null) ? null : ((GOJ)gXd.whereCondition.oN()));
            this.having = ((gXd.having == null) ? null : ((GOJ)gXd.having.oN()));
            this.groupingExpr = ((gXd.groupingExpr == null) ? null : ((GOn<GTF>)gXd.groupingExpr.oN()));
            this.orderItems = ((gXd.orderItems == null) ? null : ((GOn<GOF>)gXd.orderItems.oN()));
            this.scopes = ((gXd.scopes == null) ? null : ((GOn<GXr>)gXd.scopes.oN()));
            this.joins = ((gXd.joins == null) ? null : new GOn<GFJ>());

            if (this.scopes != null && this.scopes.B() > 0)
            {
                Gsm.tS(this.joins, this.scopes.c(0));
            }

            this.selectFlag = gXd.selectFlag;
            this.orderFlag = gXd.orderFlag;
        }
    }

    /// <summary>
    /// GXd with an extra name scope and GXs column list, readable through n() and H().
    /// </summary>
    internal class GXB : GXd
    {
        #region Members

        private GXr name;
        private GXs columns;

        #endregion

        public GXB(Em e)
            : base(e)
        {
        }

        public GXB(
            GXr name,
            GXs columns,
            GOn<GOT> tables,
            GOJ whereCondition,
            GOJ having,
            GOn<GTF> groupingExpr,
            GOn<GOF> cruster,
            bool orderFlag,
            GOn<GXr> scos,
            GOn<GXs> someSelectLists,
            bool plack,
            GOF meter,
            GOF fire,
            bool bar,
            Em e)
            : base(tables, whereCondition, having, groupingExpr, cruster, orderFlag, scos, someSelectLists, plack, meter, fire, bar, e)
        {
        this.name = name;
        this.columns = columns;
        }


        public GXs H()
        {
            GXs gXs = this.columns;
            return gXs;
        }

        public GXr n()
        {
            GXr gXr = this.name;
            return gXr;
        }

        public override object oN()
        {
            GXB gXb = new GXB((Em)null);
            gXb.Df(this);

            object result = gXb;
            return result;
        }

        /// <summary>
        /// After the base fields are copied, name and columns are replaced by their own oN()
        /// results when they are not null.
        /// </summary>
        protected override void Df(GOU e)
        {
            base.Df(e);
            GXB gXB = (GXB)e;
            this.name = ((gXB.name == null) ? null : ((GXr)gXB.name.oN()));
            this.columns = ((gXB.columns == null) ? null : ((GXs)gXB.columns.oN()));
        }
    }

    /// <summary>
    /// Node combining a left and a right GTz with a GhU operation. Name lookup, joins, columns, the
    /// primary scope and yh all go to the left side, while the select lists of both sides are
    /// collected into byv.
    /// </summary>
    internal class GXU : GTz
    {
        #region Members

        private GhU operation;
        private GTz left;
        private GTz right;
        private GOn<GTF> groupingExpr = new GOn<GTF>();

        #endregion

        public void m(GhU p)
        {
            this.operation = p;
        }

        public GhU n()
        {
            GhU result = this.operation;
            return result;
        }

        /// <summary>
        /// Each call appends right.q() to byv without removing earlier entries, so setting the
        /// right side twice adds its lists twice.
        /// </summary>
        public void E(GTz p)
        {
            this.right = p;
            if (this.right != null && this.right.q() != null)
            {
                GOE<GXs> I = this.right.q().T();
                try
                {
                    while (I.MoveNext())
                    {
                        GXs p_1 = I.Current;

                        this.byv.Add(p_1);
                    }
                }
                finally
                {
                    if (I != null)
                    {
                        ((IDisposable)I).Dispose();
                    }
                }
            }
        }

        public GTz d()
        {
            GTz result = this.left;
            return result;
        }

        public GTz p()
        {
            GTz result = this.right;
            return result;
        }

        /// <summary>
        /// Appends the left side's q() lists to byv when left and its q() are not null; a null left
        /// leaves byv unchanged.
        /// </summary>
        public GXU(GTz e, Em f)
            : base(f)
        {
            this.left = e;
            if (this.left != null && this.left.q() != null)
            {
                GOE<GXs> I = this.left.q().T();
                try
                {
                    while (I.MoveNext())
                    {
                        GXs q = I.Current;

                        byv.Add(q);
                    }
                }
                finally
                {
                    if (I != null)
                    {
                        ((IDisposable)I).Dispose();
                    }
                }
            }
        }


        /// <summary>
        /// Visits left and then right but not this node itself, so yw(GOU) is never called for a
        /// GXU.
        /// </summary>
        public override void yI(GEq e)
        {
            if (this.left != null)
            {
                this.left.yI(e);
            }
            if (this.right != null)
            {
                this.right.yI(e);
            }
        }

        /// <summary>
        /// Resolution uses only the left side, so names that only the right side defines are not
        /// found.
        /// </summary>
        public override GXr yz(string p)
        {
            GXr gXr = this.left.yz(p);
            return gXr;
        }

        public override GOn<GFJ> PD()
        {
            GOn<GFJ> goa = this.d().PD();
            return goa;
        }

        public override GOn<GOT> oS()
        {
            GOn<GOT> goa = this.left.oS();
            return goa;
        }

        public override GXr oM()
        {
            GXr result = this.left.oM();
            return result;
        }

        public override void yh(GOn<GOT> q)
        {
            this.d().yh(q);
        }

        public override void DK(GOn<GTF> p)
        {
            this.groupingExpr = p;
        }

        /// <summary>
        /// Never returns null: a null grouping list yields a new empty list, which is not stored.
        /// </summary>
        public override GOn<GTF> PG()
        {
            GOn<GTF> result;
            if (this.groupingExpr == null)
            {
                result = new GOn<GTF>();
            }
            else
            {
                result = this.groupingExpr;
            }
            return result;
        }

        /// <summary>
        /// Built with null arguments so the constructor copies no lists, and then filled through
        /// Df.
        /// </summary>
        public override object oN()
        {
            GXU gxu = new GXU(null, null);
            gxu.Df(this);

            object result = gxu;
            return result;
        }

        /// <summary>
        /// The left and right sides and the grouping list are replaced by their oN() results, while
        /// operation is shared with the source.
        /// </summary>
        protected override void Df(GOU e)
        {
            base.Df(e);
            GXU gxu = (GXU)e;
            this.groupingExpr = ((gxu.groupingExpr == null) ? null : ((GOn<GTF>)gxu.groupingExpr.oN()));
            this.operation = gxu.operation;
            this.left = ((gxu.left == null) ? null : ((GTz)gxu.left.oN()));
            this.right = ((gxu.right == null) ? null : ((GTz)gxu.right.oN()));
        }
    }
}
