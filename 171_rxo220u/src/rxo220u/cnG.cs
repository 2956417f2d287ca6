/*
 * Builds a linked chain of cQJ steps, one per table of the cdu source, through cVY.DJ, and keeps
 * the first step as its result. Each step after the first is created with the join type stored on
 * the table before it and attached with ru. After the walk the source receives, through vJ, the
 * set of tables collected along the way. The first step then gets start, count, batch size and
 * page size through sP, and Dk runs with the source last.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace rxo220u
{
    internal class cnG : cne<cQJ, cVZ>
    {
        private cdu source;
        private cQJ result;
        private cVY factory;
        public override cQJ Jr()
        {
            cQJ current = result;
            return current;
        }
        internal cnG(cVZ context, cVY factory, cdu source) : base(context)
        {
            this.factory = factory;
            this.source = source;
        }
        private cQJ Build(cnl<cVZ> request)
        {
            try
            {
                result = h(request);
                result.Dk(source, 0, null);
                return result;
            }
            catch (Exception)
            {
                throw;
            }
        }
        private void ApplyLimits(cQJ step, cnl<cVZ> request)
        {
            // Start is fixed at 1 when RR.n accepts the source's MM() value; otherwise it and
            // count come from the query's x() and n().
            int start = RR.n(source.uP().MM()) ? 1 : ue(request);
            int count = uo(request);
            int batchSize = cnG.defaultBatchSize;
            int pageSize = source.uP().Mt().R();
            step.sP(start, count, batchSize, pageSize);
        }
        protected virtual cQJ h(cnl<cVZ> request)
        {
            // Needs at least one table, and every table but the last must carry join info from
            // Y(), since its n() is read for the next step.
            System.Collections.Generic.IList<JMk> tables = source.oc(0);
            JMk current = tables[0];
            JnM join = current.Y();
            cQJ first = CreateStep(request.i(), current, JXl.None);
            System.Collections.Generic.HashSet<JMk> preserved = new System.Collections.Generic.HashSet<JMk>();
            bool leftSeen = false;
            bool fullSeen = false;
            cQJ last = first;
            for (int index = 1; index < tables.Count; index++)
            {
                // Tables are added to the set passed to vJ until a LEFT or FULL join is seen, and
                // RIGHT and FULL empty it first. With A INNER to B and B LEFT to C the set is {A,
                // B}; with A RIGHT to B it is {B}.
                if (!(leftSeen || fullSeen))
                {
                    preserved.Add(current);
                }
                JXl joinType = join.n();
                if (joinType == JXl.Right)
                {
                    preserved.Clear();
                }
                else if (joinType == JXl.Full)
                {
                    fullSeen = true;
                    preserved.Clear();
                }
                else if (joinType == JXl.Left)
                {
                    leftSeen = true;
                }
                JMk next = tables[index];
                cQJ step = CreateStep(request.i(), next, joinType);
                last.ru(step);
                last = step;
                join = next.Y();
                current = next;
            }
            if (!(leftSeen || fullSeen))
            {
                preserved.Add(current);
            }
            source.uP().vJ(preserved);
            ApplyLimits(first, request);
            return first;
        }
        /// <summary>
        /// Both ue and uo cast request.i() to JMR, which throws when the query is of another type.
        /// </summary>
        protected virtual int ue(cnl<cVZ> request)
        {
            JMR query = (JMR)(object)request.i();
            int value = query.x();
            return value;
        }
        protected virtual int uo(cnl<cVZ> request)
        {
            JMR query = (JMR)(object)request.i();
            int value = query.n();
            return value;
        }
        private cQJ CreateStep(JXk query, JMk table, JXl joinType)
        {
            cQJ step = factory.DJ(query, table, joinType);
            return step;
        }
        protected override cQJ ye(cnl<cVZ> request, cVZ context)
        {
            cQJ step = Build(request);
            return step;
        }
        /// <summary>
        /// General requests produce no step.
        /// </summary>
        protected override cQJ yN(cQG<cVZ> request, cVZ context)
        {
            cQJ step = null;
            return step;
        }
        protected override void uN(cVZ context)
        {
        }
        /// <summary>
        /// Batch size handed to the first step in ApplyLimits.
        /// </summary>
        private static int defaultBatchSize = 10;
    }
}
