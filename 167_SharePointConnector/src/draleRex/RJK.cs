/*
 * Wraps another data source and decides, per query, whether that source runs the query as it is or
 * whether it is evaluated here over the object set up in LK. Metadata and transaction calls go
 * through overridable hooks that by default forward to the wrapped source. P is the central path:
 * it reads a flag from mWarehouse, takes and clears the thread-static restorer state that y leaves
 * for it, and then either delegates, rewrites a tx tree into per-row UPDATE statements, lets the
 * wrapped source's EE evaluation or REa handle it, or builds an REB. LK must run before P, because
 * P, simpleChk and OG read mWarehouse.
 */
using System;

namespace draleRex
{
    internal class RJK : RJi, Lo, Ly
    {
        /// <summary>
        /// Source that every default hook and every delegated query goes to; it is null only when
        /// the protected constructor was used.
        /// </summary>
        private Lo prototypeDataSource;
        /// <summary>
        /// Set in LK; P, simpleChk, REa and OG all read it, so LK has to run first.
        /// </summary>
        private UC mWarehouse;
        /// <summary>
        /// True when the wrapped source is itself an RJi; together with the tree kind it decides in
        /// hasparentExecutor whether OL and P hand work to that source.
        /// </summary>
        private bool isParentInstanceOfWarehouse;
        private Ly parent;
        /// <summary>
        /// Root of the parent chain, cached by cj; it stays null when the root is not a Qa.
        /// </summary>
        private Qa mScope;
        private static int instanceCounter;
        /// <summary>
        /// Per-instance number taken from the static counter, used only in the trace line printed
        /// by P.
        /// </summary>
        private int idHash = instanceCounter++;

        public RJK(Lo prototypeDataSource)
        {
            this.prototypeDataSource = prototypeDataSource;
            // Makes this the parent of the wrapped source; when that source is an RJK, its Os then
            // returns this, so cj called there walks up through this instance.
            this.prototypeDataSource.LW(this);

            RhL.J(null != this.prototypeDataSource, "You should pass data source instance to ExecModel c-tor");

            RhL.J(!ReferenceEquals(this.prototypeDataSource, this),
                "When class is inherited, you cannot use 'this' instance as argument value in c-tor. You should override ExecModel methods instead.");

            isParentInstanceOfWarehouse = this.prototypeDataSource is RJi;
        }

        protected RJK()
        {
            // Leaves no wrapped source, so a subclass built this way must override the hooks whose
            // default versions assert on a wrapped source.
            prototypeDataSource = null;
        }

        /// <summary>
        /// Thread-static, so it is shared by all instances but not across threads; set by y() for
        /// the next P call on the same thread, which clears it.
        /// </summary>
        [ThreadStatic]
        private static Rhi mThreadRestorerState = null;

        /// <summary>
        /// Turns on console tracing in P, y and RhQ.
        /// </summary>
        public static bool r = false;
        /// <summary>
        /// Copied from r once when the type is initialised, so setting r later does not change h;
        /// when h is true, P prints the parts reported as not supported.
        /// </summary>
        public static bool h = r;

        /// <summary>
        /// Walks Os() from this up to the object with no parent; if that root is a Qa it is cached
        /// in mScope and later calls skip the walk. For a chain this, A, B where B.Os() is null and
        /// B is a Qa, the result is B; if B is not a Qa, null is returned and the walk repeats on
        /// the next call.
        /// </summary>
        public Qa cj()
        {
            bool tt10 = null != mScope;
            Qa res;
            if (tt10)
            {
                res = mScope;
            }
            else
            {
                Ly obj = this;
                while (null != obj.Os())
                {
                    obj = obj.Os();
                }

                tt10 = obj is Qa;
                if (tt10)
                {
                    mScope = (Qa)obj;
                }
                res = mScope;
            }
            return res;
        }

        /// <summary>
        /// Hands the relation to the wrapped source's own OL when that source is an RJi and the
        /// tree is not a tw; otherwise the handler is built here by refExecModel.
        /// </summary>
        public virtual RhU OL(oV tree, tS prototype, yo relationType)
        {
            RhU res;
            if (this.hasparentExecutor(tree))
            {
                res = ((RJi)prototypeDataSource).OL(tree, prototype, relationType);
            }
            else
            {
                res = this.refExecModel(tree, prototype, relationType);
            }
            return res;
        }

        /// <summary>
        /// A tw tree gets an RwJ over that tree and any other tree gets an RhQ over the prototype;
        /// both receive the wrapped source and this as their execution model.
        /// </summary>
        RhU refExecModel(oV tree, tS prototype, yo relationType)
        {
            tw r2ps;
            RhU res;

            if (tree is tw)
            {
                r2ps = (tw)tree;
                res = new RwJ(prototypeDataSource, this, r2ps, relationType);
            }
            else
            {
                res = new RhQ(prototypeDataSource, this, prototype, relationType);
            }
            return res;
        }

        /// <summary>
        /// Builds an REB over mWarehouse and this, runs its k with the given tree, pattern and
        /// restorer state, and returns the REB itself as the result.
        /// </summary>
        UU simpleChk(tP tree, RFQ ContextInfo, REw checkPattern, Rhi restorerState, int curOrdinal)
        {
            REB exr = new REB(mWarehouse, this);
            exr.k(tree, ContextInfo, curOrdinal, checkPattern, restorerState);
            UU rs = exr;
            return rs;
        }

        /// <summary>
        /// Turns a tx tree that has sources into a SELECT of the new values followed by what BL
        /// projects for the prototype, runs it here, then issues one UPDATE per returned row and
        /// returns the summed counts wrapped in a yF.
        /// </summary>
        UU ReflectiveUpdate(tx origin, RFQ ContextInfo, int ord)
        {
            tS prototype = origin.IG();
            oE<tS> source = origin.l();
            oE<og> oqOld = origin.ID();
            oE<og> oqNew = new oE<og>();

            oD<og> oldItems = oqOld.r();
            try
            {
                // Each old item becomes an xP over RQo.k with the item's IQ() as its only
                // argument, so the SELECT yields one new value per item, in the same order as
                // oqOld.
                while (oldItems.MoveNext())
                {
                    og oq = oldItems.Current;
                    oE<oS> opl = new oE<oS>();
                    opl.Add(oq.IQ());
                    xP fxa = new xP(RQo.k, opl);
                    oqNew.Add(fxa);
                }
            }
            finally
            {
                if (oldItems != null)
                {
                    ((IDisposable)oldItems).Dispose();
                }
            }
            // Appended after the value columns, so its columns start at index oqOld.Y() in the
            // result and later feed the WHERE clause.
            oqNew.Add(new BL(prototype));

            tJ newTree = new tJ(oqNew, null, origin.Ix(), null, null, false, source,
                origin.N(), false, null, null, true, origin.k());

            // The SELECT runs with no restorer state and ordinal 0, with a check pattern made from
            // the original tree.
            UU rs = simpleChk(newTree, ContextInfo, new REw(origin), null, 0);

            RxP fro = new RxP("UPDATE ");
            oM MPPrinter = oM.H();
            fro.MO(MPPrinter.uB(prototype)).MO(" SET ");

            // One parameter per result column, named by its 1-based position: "1", "2" and so on.
            RFQ contextVals = new RFQ();

            zt[] rsMsRoot = rs.Ln();

            // set new values into ContextInfo and build SET statement
            int iCol;
            int tmpRes = 0;
            RFP vt;

            for (iCol = 0; iCol < rsMsRoot.Length; iCol++)
            {
                string stmt = (iCol + 1).ToString();

                vt = new RFP(stmt, rsMsRoot[iCol].C(), null);
                contextVals.Add(vt);

                // Only the first oqOld.Y() columns go into SET. With two old items and four result
                // columns the prefix becomes UPDATE <printed prototype> SET [a]=@1, [b]=@2, and
                // columns 3 and 4 are left for the WHERE clause built per row.
                if (iCol < oqOld.Y())
                {
                    if (iCol > 0)
                    {
                        fro.MO(", ");
                    }
                    fro.MO("[").MO(oqOld.o(iCol).b()).MO("]");
                    fro.MO("=@").MO(stmt);
                }
            }

            // Every UPDATE runs through the scope's RFF.h source; cj must find a Qa root, or this
            // call fails.
            Lo modify = cj().KM(RFF.h);

            // One statement per row of the SELECT; with no rows nothing is updated and the count
            // is 0.
            while (rs.LI())
            {
                RxP staticWhere = new RxP().MO(fro).MO(" WHERE ");

                for (iCol = 0; iCol < rsMsRoot.Length; iCol++)
                {
                    // The same parameter objects are reused for every row; their values are
                    // overwritten here before each statement runs, including the SET values.
                    vt = contextVals.o(iCol);
                    object current = rs.LZ(iCol);
                    vt.i(current);

                    if (iCol < oqOld.Y())
                    {
                        continue;
                    }
                    // The column at index oqOld.Y() opens the WHERE list without AND; every later
                    // column is joined with AND.
                    if (iCol > oqOld.Y())
                    {
                        staticWhere.MO(" AND ");
                    }
                    staticWhere.MO("[").MO(rsMsRoot[iCol].r()).MO("]");
                    // A null value is written as IS NULL, because an equality test against NULL
                    // matches no row in SQL.
                    if (current == null)
                    {
                        staticWhere.MO(" IS NULL");
                    }
                    else
                    {
                        staticWhere.MO("=@").MO(vt.F());
                    }
                }

                // Runs the statement with the shared parameter set and adds its Lj() count, so the
                // total covers all rows.
                UU rs2 = modify.P(new RFD(tL.t(staticWhere.ToString()), 1), contextVals, ord);
                tmpRes += rs2.Lj();
            }

            UU mdw = new yF(tmpRes);
            return mdw;
        }

        /// <summary>
        /// Runs a tJ or tw tree through the scope's RFF.b source; any other tree kind is rejected
        /// with an exception before anything runs.
        /// </summary>
        public virtual UU y(tP lqtree, RFQ contextInfo, int ordinal, REw checkPattern, Rhi restorerState)
        {
            if (!QuerySupport.l(lqtree))
            {
                throw new System.Exception("Provider doesn't support query: " + oM.H().uY(lqtree));
            }

            Lo chainunit = this.cj().KM(RFF.b);

            UU res;

            // Parked in the thread-static field so the P reached further down the chain on this
            // thread can pick it up.
            mThreadRestorerState = restorerState;

            try
            {
                if (RJK.r)
                {
                    System.Console.Out.WriteLine("*** Executing via new IDataAccess chain *** " + lqtree);
                }

                tL cache = new tL((oV)lqtree);

                res = chainunit.P(new RFD(cache, 1), contextInfo, ordinal);
            }
            finally
            {
                // Cleared in finally, so a state that was not consumed, or a failure, cannot leak
                // into a later query on this thread.
                mThreadRestorerState = null;
            }

            return res;
        }

        public void LW(Ly lhq)
        {
            parent = lhq;
        }

        public Ly Os()
        {
            Ly ly = parent;
            return ly;
        }

        /// <summary>
        /// Passes the object to the wrapped source first, then keeps it and hands it, through LE,
        /// one object for each of the eleven names declared in RhE.
        /// </summary>
        public virtual void LK(UC weUniverse)
        {
            if (null != prototypeDataSource)
            {
                prototypeDataSource.LK(weUniverse);
            }

            mWarehouse = weUniverse;
            mWarehouse.LE(new Rhw());
            mWarehouse.LE(new RhD());
            mWarehouse.LE(new RhS());
            mWarehouse.LE(new Rhg());
            mWarehouse.LE(new Rhn());
            mWarehouse.LE(new Rhy());
            mWarehouse.LE(new Rho());
            mWarehouse.LE(new Rhx());
            mWarehouse.LE(new Rha());
            mWarehouse.LE(new Rht());
            mWarehouse.LE(new RhB());
        }

        /// <summary>
        /// The wrapped source's OG runs before RED.l and RED.g are applied to mWarehouse; it needs
        /// a wrapped source and a prior LK.
        /// </summary>
        public virtual void OG()
        {
            prototypeDataSource.OG();
            RED.l(mWarehouse);
            RED.g(mWarehouse);
        }

        public virtual void OD()
        {
            prototypeDataSource.OD();
        }

        public virtual Lo Oc()
        {
            Lo lhq = prototypeDataSource;
            return lhq;
        }

        /// <summary>
        /// Executes one cached query. With the mWarehouse flag off the wrapped source does
        /// everything; otherwise queries of another kind, or ones that belong to a parent RJi, go
        /// to the wrapped source or ReflectiveUpdate, the wrapped source's EE evaluation and REa
        /// get a turn when no restorer state is present, and simpleChk is the last resort.
        /// </summary>
        public UU P(RFD cache, RFQ contextInfo, int ordinal)
        {
            bool isRestoreMemory;
            // PV exposes the flag directly through bK(); any other object is asked for Jo.T
            // through Lv and LE.J, with false as the default.
            bool tt27 = mWarehouse is PV;
            if (tt27)
            {
                isRestoreMemory = ((PV)mWarehouse).bK();
            }
            else
            {
                isRestoreMemory = LE.J(mWarehouse.Lv(Jo.T), false);
            }

            tt27 = !isRestoreMemory;
            UU rs;

            // Delegation here leaves the thread-static restorer state untouched.
            if (tt27)
            {
                rs = prototypeDataSource.P(cache, contextInfo, ordinal);
            }
            else
            {
                // Taken and cleared at once, so queries started further down from here do not
                // reuse the state meant for this call.
                Rhi restorerStateLocal = mThreadRestorerState;
                mThreadRestorerState = null;

                // Queries whose kind is not BU.IA1, or whose root tree belongs to a parent RJi,
                // are not evaluated here; without a wrapped source they end in an exception.
                if (!QuerySupport.F(cache) || this.hasparentExecutor(cache.H().q()))
                {
                    if (null == prototypeDataSource)
                    {
                        throw new System.Exception("Provider doesn't support query: " + cache.H().u());
                    }
                    oV rootTree = cache.H().q();

                    // Only a tx tree with at least one source is rewritten through
                    // ReflectiveUpdate; one with a null or empty source list, and any other tree,
                    // goes to the wrapped source unchanged.
                    tx treeX = rootTree as tx;
                    if (treeX != null)
                    {
                        oE<tS> tree_sourceCache = treeX.l();
                        if (tree_sourceCache != null && tree_sourceCache.Y() > 0)
                        {
                            rs = ReflectiveUpdate(treeX, contextInfo, ordinal);
                        }
                        else
                        {
                            rs = prototypeDataSource.P(cache, contextInfo, ordinal);
                        }
                    }
                    else
                    {
                        rs = prototypeDataSource.P(cache, contextInfo, ordinal);
                    }
                    return rs;
                }

                if (r)
                {
                    System.Console.Out.WriteLine("Execmodel(" + this.idHash + " instance).executeQuery() -> " + cache.H().q());
                }

                tP queryTree = cache.H().l();
                REw checkPattern = new REw(cache.H().q());

                // The wrapped source's own evaluation is consulted only when no restorer state was
                // handed in and that source is an EE.
                if (null == restorerStateLocal && null != prototypeDataSource && prototypeDataSource is EE)
                {
                    wt p0 = ((EE)prototypeDataSource).fy(cache);
                    RFh paraMeta = p0.yx();

                    if (r)
                    {
                        System.Console.WriteLine("Evaluation result -> " + paraMeta);
                    }
                    // NotApplicable hands the query back to the wrapped source; ErrorLocked
                    // records the reported parts in checkPattern and goes on; any other result
                    // goes on without recording.
                    switch (paraMeta)
                    {
                        case RFh.NotApplicable:
                        {
                            rs = prototypeDataSource.P(cache, contextInfo, ordinal);
                        }
                        return rs;
                        case RFh.ErrorLocked:
                        {
                            checkPattern.m(p0.yT(), p0.yR(), paraMeta);
                        }
                            break;
                    }

                    if (RJK.h)
                    {
                        showNotSupportedSyntax(p0.yT());
                    }

                    // REa gets the first try at the tree; a null result means it declined, and the
                    // code falls through to simpleChk.
                    UU rs1 = new REa(mWarehouse).J(queryTree, contextInfo, ordinal, this, prototypeDataSource);
                    if (null != rs1)
                    {
                        rs = rs1;
                        return rs;
                    }
                }

                // Reached with a restorer state, with no wrapped source or one that is not an EE,
                // or after REa declined; the captured restorer state is passed on to REB.
                rs = simpleChk(queryTree, contextInfo, checkPattern, restorerStateLocal, ordinal);
            }

            return rs;
        }

        /// <summary>
        /// Prints each element of the list, adding b() for og elements; a null list prints nothing.
        /// </summary>
        private void showNotSupportedSyntax(RQE<object> palaci)
        {
            if (null == palaci)
                return;

            object tree;
            Rot<object> items = palaci.q();
            try
            {
                while (items.MoveNext())
                {
                    tree = items.Current;
                    System.Console.Out.WriteLine("not supported: " + tree + (tree is og ? ((og)tree).b() : ""));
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

        /// <summary>
        /// True only when the wrapped source is an RJi and the tree is not a tw, so a tw tree is
        /// handled by this instance.
        /// </summary>
        bool hasparentExecutor(oV tree)
        {
            bool res = isParentInstanceOfWarehouse && !(tree is tw);
            return res;
        }

        public UU LL(RFD hatmatul)
        {
            UU pc = null;
            return pc;
        }

        /// <summary>
        /// These public members only forward to the hooks below, so a subclass changes behaviour by
        /// overriding the hook, not the public member.
        /// </summary>
        public RFR On()
        {
            RFR prt = cM();
            return prt;
        }

        public RFa[] R(string nmCatg, string nmSchm, string nmBjCond)
        {
            RFa[] prt = u(nmCatg, nmSchm, nmBjCond);
            return prt;
        }

        public string[] OU()
        {
            string[] prt = cR();
            return prt;
        }

        public RFJ[] LO(string nmCatg)
        {
            RFJ[] prt = o(nmCatg);
            return prt;
        }

        public void Oh()
        {
            cT();
        }

        public bool OM()
        {
            bool prt = cU();
            return prt;
        }

        public void Lf(bool b)
        {
            d(b);
        }

        public void OR()
        {
            ch();
        }

        public void OT()
        {
            cG();
        }

        public void Ov()
        {
            cD();
        }

        public int Oj()
        {
            int prt = cx();
            return prt;
        }

        public void Ly(int l)
        {
            u(l);
        }

        public void Ox()
        {
        }

        public RFa[] x(string nmCatg, string nmSchm, string nmBjCond)
        {
            RFa[] prt = X(nmCatg, nmSchm, nmBjCond);
            return prt;
        }

        public zt[] T(string nmCatg, string nmSchm, string nmBjCond)
        {
            zt[] prt = Y(nmCatg, nmSchm, nmBjCond);
            return prt;
        }

        public RFL[] v(string nmCatg,
            string nmSchm,
            string nmBjCond)
        {
            RFL[] prt = k(nmCatg, nmSchm, nmBjCond);
            return prt;
        }

        public RFE[] E(
            string nmCatg,
            string nmSchm,
            string nmBjCond)
        {
            RFE[] prt = F(nmCatg, nmSchm, nmBjCond);
            return prt;
        }


        public RFw[] a(
            string nmCatg,
            string nmSchm,
            string nmBjCond)
        {
            RFw[] prt = w(nmCatg, nmSchm, nmBjCond);
            return prt;
        }

        /// <summary>
        /// Default hooks: each asserts through RhL.J that a wrapped source exists and then forwards
        /// to its matching member.
        /// </summary>
        protected virtual RFR cM()
        {
            RhL.J(!(null == prototypeDataSource), "You should override the method: onGetDbOption");
            RFR res = prototypeDataSource.On();
            return res;
        }

        protected virtual bool cU()
        {
            RhL.J(!(null == prototypeDataSource), "You should override the method: onGetAutoCommit");
            bool res = prototypeDataSource.OM();
            return res;
        }

        protected virtual void d(bool b)
        {
            RhL.J(!(null == prototypeDataSource), "You should override the method: onSetAutoCommit");
            prototypeDataSource.Lf(b);
        }

        protected virtual void ch()
        {
            RhL.J(!(null == prototypeDataSource), "You should override the method: onBeginTransaction");
            prototypeDataSource.OR();
        }

        protected virtual void cG()
        {
            RhL.J(!(null == prototypeDataSource), "You should override the method: onCommitTransaction");
            prototypeDataSource.OT();
        }

        protected virtual void cD()
        {
            RhL.J(!(null == prototypeDataSource), "You should override the method: onRollbackTransaction");
            prototypeDataSource.Ov();
        }

        protected virtual int cx()
        {
            RhL.J(!(null == prototypeDataSource), "You should override the method: onGetIsolationLevel");
            int res = prototypeDataSource.Oj();
            return res;
        }

        protected virtual void u(int l)
        {
            RhL.J(!(null == prototypeDataSource), "You should override the method: onSetIsolationLevel");
            prototypeDataSource.Ly(l);
        }

        protected virtual RFa[] X(string nmCatg,
            string nmSchm,
            string nmBjCond)
        {
            RhL.J(!(null == prototypeDataSource), "You should override the method: onGetTables");
            RFa[] res = prototypeDataSource.x(nmCatg, nmSchm, nmBjCond);
            return res;
        }

        protected virtual zt[] Y(string nmCatg,
            string nmSchm,
            string nmBjCond)
        {
            RhL.J(!(null == prototypeDataSource), "You should override the method: onGetColumns");
            zt[] res = prototypeDataSource.T(nmCatg, nmSchm, nmBjCond);
            return res;
        }

        /// <summary>
        /// Not virtual, so index lookups through v cannot be overridden and go to the wrapped
        /// source.
        /// </summary>
        protected RFL[] k(string nmCatg,
            string nmSchm,
            string nmBjCond)
        {
            RhL.J(!(null == prototypeDataSource), "You should override the method: onGetIndexes");
            RFL[] res = prototypeDataSource.v(nmCatg, nmSchm, nmBjCond);
            return res;
        }

        protected virtual RFE[] F(
            string nmCatg,
            string nmSchm,
            string nmBjCond)
        {
            RhL.J(!(null == prototypeDataSource), "You should override the method: onGetProcedures");
            RFE[] res = prototypeDataSource.E(nmCatg, nmSchm, nmBjCond);
            return res;
        }

        protected virtual RFw[] w(
            string nmCatg,
            string nmSchm,
            string nmBjCond)
        {
            RhL.J(!(null == prototypeDataSource), "You should override the method: onGetProcedureParameters");
            RFw[] res = prototypeDataSource.a(nmCatg, nmSchm, nmBjCond);
            return res;
        }

        public virtual RFa[] u(string nmCatg, string nmSchm, string nmBjCond)
        {
            RhL.J(!(null == prototypeDataSource), "You should override the method: onGetViews");
            RFa[] res = prototypeDataSource.R(nmCatg, nmSchm, nmBjCond);
            return res;
        }

        /// <summary>
        /// cR, o and cT have no RhL.J assertion and call the wrapped source directly.
        /// </summary>
        public virtual string[] cR()
        {
            string[] res = prototypeDataSource.OU();
            return res;
        }

        public virtual RFJ[] o(string nmCatg)
        {
            RFJ[] res = prototypeDataSource.LO(nmCatg);
            return res;
        }

        public virtual void cT()
        {
            prototypeDataSource.Oh();
        }

        /// <summary>
        /// F accepts a cache only when its e() compares equal to BU.IA1; l accepts only tJ and tw
        /// trees.
        /// </summary>
        private sealed class QuerySupport
        {
            public static bool F(RFD r)
            {
                bool res;
                res = r.H().e().CompareTo(BU.IA1) == 0;
                return res;
            }

            public static bool l(oV ACI)
            {
                bool res;
                res = ACI is tJ || ACI is tw;
                return res;
            }
        }
    }
}
