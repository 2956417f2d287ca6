/*
 * A CHo replacer for column references inside a subquery's own clauses, built on the Col that
 * wraps the subquery and its alias. tq selects Ctt expressions. tl rebuilds them through CzD with
 * Y set to a Col of the table's J(). With no parent it substitutes a same-named projection, and it
 * hands CtE projections to a CBx created on first need.
 */
using System;

namespace ljo230d
{
    internal sealed class CBo : CHo
    {
        private readonly Col table;
        private CBx columnReplacer;

        public CBo(Col table)
        {
            this.table = table;
        }

        public bool tq(CQt expression, CQt parent)
        {
            if (expression is CoW && parent is CtE && vE.pb("COUNT", ((CtE)parent).L()))
            {
                return false;
            }

            return expression is Ctt;
        }

        public CQt tl(CQt expression, CQt parent)
        {
            // When the subquery has XW() entries nothing is rewritten, which matches
            // CreateTempTableSource returning the subquery's own table in that case.
            if (table.B().XW().B() > 0)
            {
                return expression;
            }

            Ctt column = (Ctt)expression;

            if (parent != null)
            {
                return new CzD().o(expression).Y(new Col(table.J())).e();
            }

            CQE<CQx> projections = table.B().WD().K();
            try
            {
                while (projections.MoveNext())
                {
                    CQx projection = projections.Current;
                    if (!vE.pb(column.N(), projection.N()))
                    {
                        continue;
                    }

                    if (projection is CtE)
                    {
                        if (columnReplacer == null)
                        {
                            columnReplacer = new CBx(table);
                        }

                        return CBG.K(expression, parent, columnReplacer);
                    }

                    return new CzD().o(projection).Y(new Col(table.J())).e();
                }
            }
            finally
            {
                if (projections != null)
                {
                    ((IDisposable)projections).Dispose();
                }
            }

            return new CzD().o(expression).Y(new Col(table.J())).e();
        }
    }
}
