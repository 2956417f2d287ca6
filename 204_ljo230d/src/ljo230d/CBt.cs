/*
 * A visitor that tv passes to kp. Its kC overloads find queries nested in table sources,
 * projections and filters, and run normalizer.tv on each with the stored context. Exceptions from
 * those runs are added to errors instead of propagating, so one failing nested query does not stop
 * the others.
 */
using System;
using System.Collections.Generic;

namespace ljo230d
{
    internal sealed class CBt : CED
    {
        private readonly CHP normalizer;
        private readonly IList<Exception> errors;
        private readonly zI context;

        public CBt(CHP normalizer, IList<Exception> errors, zI context)
        {
            this.normalizer = normalizer;
            this.errors = errors;
            this.context = context;
        }

        public void kC(Col table)
        {
            // A table with ey() true has its B() normalized. With eg() true the visit repeats on
            // N(), and with eo() true it follows o().e(), so a whole join chain is visited
            // recursively.
            if (table.ey())
            {
                try
                {
                    normalizer.tv(table.B(), context);
                }
                catch (Exception error)
                {
                    errors.Add(error);
                }
            }

            if (table.eg())
            {
                // If this table has an SQL query as its source, normalize that query.
                try
                {
                    kC(table.N());
                }
                catch (Exception error)
                {
                    errors.Add(error);
                }
            }

            if (table.eo())
            {
                Ctz join = table.o();
                // The recursive call for the joined table has no try of its own; the calls inside
                // it catch their own failures.
                kC(join.e());
            }
        }

        public void kC(CQS query)
        {
        }

        public void kC(CQx projection)
        {
            // If this projection holds a subquery, normalize it.
            if (projection is CoY)
            {
                try
                {
                    normalizer.tv(((CoF)projection.Xt()).L(), context);
                }
                catch (Exception error)
                {
                    errors.Add(error);
                }
            }
        }

        public void kC(CQz filter)
        {
            // CtC filters pass on their H(), CtI filters their Xl(), and Ctu comparisons each
            // operand that is a CoF. The two operands are tried separately, so a failure on one
            // side still lets the other be normalized.
            if (filter is CtC)
            {
                try
                {
                    normalizer.tv(((CtC)filter).H(), context);
                }
                catch (Exception error)
                {
                    errors.Add(error);
                }
            }
            else if (filter is CtI)
            {
                try
                {
                    normalizer.tv(((CtI)filter).Xl(), context);
                }
                catch (Exception error)
                {
                    errors.Add(error);
                }
            }
            else if (filter is Ctu)
            {
                Ctu comparison = (Ctu)filter;
                // Failures in comparison operands are recorded.
                if (comparison.P() is CoF)
                {
                    try
                    {
                        normalizer.tv(((CoF)comparison.P()).L(), context);
                    }
                    catch (Exception error)
                    {
                        errors.Add(error);
                    }
                }

                if (comparison.K() is CoF)
                {
                    try
                    {
                        normalizer.tv(((CoF)comparison.K()).L(), context);
                    }
                    catch (Exception error)
                    {
                        errors.Add(error);
                    }
                }
            }
        }

        public void kC(CQW reference)
        {
            // The CQW's F() and U() are wrapped in a Col so it goes through the same table
            // handling.
            kC(new Col(reference.F(), reference.U()));
        }
    }
}
