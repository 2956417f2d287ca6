/*
 * Executes one nested part of a query for an RJi execution model and serves its rows to the RhM
 * base. P either runs a nested tJ or tw tree through the model's y, which hands over qc's restorer
 * state, or pushes a SELECT built by qc to a data source; when qc expects an empty result, only
 * column metadata is fetched. The other overrides read headers, rows and counts from the UU
 * result, and hasMoreAdaptiveBlocks, switched on by sR or sv, decides whether Ls keeps reading
 * rows.
 */
using System;

namespace draleRex
{
    internal class RhQ : RhM<UU>
    {
        private Lo prototypeDataSource;
        private RJi execModel;
        /// <summary>
        /// True for one-to-one relations; it selects the form qc.E builds and makes pushed queries
        /// use the scope's RFF.h source instead of the wrapped source.
        /// </summary>
        private bool useSimpleQuery;
        /// <summary>
        /// Set by sR and sv; Ls clears it once no more rows come back, after which Ls returns null
        /// without touching the result.
        /// </summary>
        private bool hasMoreAdaptiveBlocks = false;

        internal RhQ(Lo prototypeDataSource, RJi execModel, tS query, yo relationType)
            : base(query, relationType)
        {
            this.prototypeDataSource = prototypeDataSource;
            this.execModel = execModel;
            this.useSimpleQuery = relationType.Equals(yo.Relationship_One2One);
        }

        ///////////////////////////////////////////////
        // Abstract methods impl:
        protected override zt[] LI(UU resultset, RQx ctx)
        {
            zt[] ms = resultset.Ln();
            return ms;
        }

        protected override void sx(UU resultset)
        {
            bool tt00 = null != resultset;
            if (tt00)
            {
                resultset.Ls();
            }
        }

        protected override UU P(RQx qc, tS qry, zt[] msRoot, int ordinalRoot)
        {
            tP source;
            tL real;
            UU res;

            // A query with a t() part is first rebuilt by qc with the third argument true, and the
            // rebuilt tree's l() is checked; otherwise the query's own u() is the subquery
            // candidate.
            if (null != qry.t())
            {
                real = qc.E(useSimpleQuery, qry, true, execModel.cj());
                source = real.l();

                if (RJK.r)
                    System.Console.WriteLine("*** Executing nested join *** ");
            }
            else
            {
                // CASE: it's subquery, we should schedule it for execution.
                source = qry.u();
                if (null != source && RJK.r)
                    System.Console.WriteLine("*** Executing sub-query *** ");
            }
            // A candidate that is a tJ or tw runs as a subquery; anything else, including null, is
            // pushed as a SELECT, which rebuilds the tree with that argument false.
            res = null != source && (source is tJ || source is tw)
                ? procSubquery(source, ordinalRoot, qc)
                : this.pushSelectQuery(qry, qc, ordinalRoot);
            return res;
        }

        private UU pushSelectQuery(tS qry, RQx qc, int ordinal)
        {
            Qa scope = execModel.cj();
            tL real = qc.E(useSimpleQuery, qry, false, scope);

            if (RJK.r)
                System.Console.WriteLine("*** Pushed query *** " + real.q());

            // When qc expects no rows, the data source is asked only for columns through T with
            // the query's F(), o() and V(), and no query runs.
            bool empty2Rpass = qc.sc(qry);
            if (empty2Rpass)
            {
                zt[] msEmpty = prototypeDataSource.T(qry.F(), qry.o(), qry.V());

                if (RJK.r)
                    System.Console.WriteLine("*** Pushed query suppressed because empty resultset is expected. Metadata request only *** ");

                return this.ResultsetForEmpty(msEmpty);
            }
            else
            {
                RFD cache = new RFD(real, 1);
                // The result of qc.sy supplies the parameter values for the pushed query.
                Lo dataSource = useSimpleQuery ? scope.KM(RFF.h) : prototypeDataSource;
                RFQ where = qc.sy(qry);
                return dataSource.P(cache, where, ordinal);
            }
        }

        private UU ResultsetForEmpty(zt[] msOfEmptyResultset)
        {
            UU res = new EmptyResultset(msOfEmptyResultset);
            return res;
        }

        /// <summary>
        /// Gives every projection of the subquery a value slot built from its m(), e() and X(),
        /// then runs it through the model's y with qc's check pattern and restorer state.
        /// </summary>
        protected UU procSubquery(tP subqueryPrototype, int ordinal, RQx qc)
        {
            REw checkPattern = qc.nZ().cQ();

            RFQ emptyWhere = new RFQ();
            oD<Bi> projections = ((oV)subqueryPrototype).N().r();
            try
            {
                while (projections.MoveNext())
                {
                    Bi pj = projections.Current;
                    RFP vslot = new RFP(pj.m(), pj.e(), pj.X());
                    emptyWhere.Add(vslot);
                }
            }
            finally
            {
                if (projections != null)
                {
                    ((IDisposable)projections).Dispose();
                }
            }

            UU res = execModel.y(subqueryPrototype, emptyWhere, ordinal, checkPattern, qc.cO());

            return res;
        }

        /// <summary>
        /// Passes REB.bkh to LQ on the result and turns row reading on for Ls.
        /// </summary>
        protected override void sR(UU resultSet)
        {
            resultSet.LQ(REB.bkh);
            hasMoreAdaptiveBlocks = true;
        }

        /// <summary>
        /// Returns null and stops further reads when there is no result, reading is off, or LI()
        /// finds no more rows.
        /// </summary>
        protected override RQD Ls(UU resultset, RQD prev2C)
        {
            if (null == resultset || !hasMoreAdaptiveBlocks || !resultset.LI())
            {
                hasMoreAdaptiveBlocks = false;
                return null;
            }

            zt[] headC = resultset.Ln();
            for (int iCol = 0; iCol < headC.Length; iCol++)
            {
                // Each column becomes an RQL pairing the row's value with that column's C();
                // prev2C itself is filled and returned.
                prev2C.sW(new RQL(resultset.LZ(iCol), headC[iCol].C()));
            }
            return prev2C;
        }

        /// <summary>
        /// The result must be an hJ, since it is cast; -1 is returned when KE(-1) fails.
        /// </summary>
        protected override int sT(UU resultset)
        {
            int res;
            bool tt8 = ((hJ)resultset).KE(-1);
            if (tt8)
            {
                res = ((hJ)resultset).fa();
            }
            else
            {
                res = -1;
            }
            return res;
        }

        /// <summary>
        /// Like sT but also requires fZ(); a success turns row reading back on.
        /// </summary>
        protected override int sv(UU resultset)
        {
            int res;
            bool tt11 = ((hJ)resultset).fZ() && ((hJ)resultset).KE(-1);
            if (tt11)
            {
                hasMoreAdaptiveBlocks = true;
                res = ((hJ)resultset).fa();
            }
            else
            {
                res = -1;
            }
            return res;
        }

        protected override void Ln(UU resultset, ED dc)
        {
            resultset.KB(dc);
        }

        /// <summary>
        /// Result with column metadata but no rows: LI() is false, every value is null, Lc() is the
        /// number of saved columns and Lj() is 0.
        /// </summary>
        private sealed class EmptyResultset : UU
        {
            private zt[] msSetSaved;

            public EmptyResultset(zt[] msSet)
            {
                this.msSetSaved = msSet;
            }

            public bool Ly()
            {
                bool res = false;
                return res;
            }

            public bool LI()
            {
                bool res = false;
                return res;
            }

            public bool LQ(int iMaskify)
            {
                bool res = false;
                return res;
            }

            public void Ls()
            {
            }

            public zt[] Ln()
            {
                zt[] res = this.msSetSaved;
                return res;
            }

            public object LZ(int iCol)
            {
                object res = null;
                return res;
            }

            public object WM(int iCol, int iElem)
            {
                object res = null;
                return res;
            }

            public int Lc()
            {
                int res = this.msSetSaved.Length;
                return res;
            }

            public int Lj()
            {
                int res = 0;
                return res;
            }

            public void KB(ED desc)
            {
            }
        }
    }
}
