/*
 * A CHo replacer that swaps a column reference to the subquery wrapped in table for the subquery
 * projection of the same name. tq accepts a Ctt that has no Xf() or an Xf() whose J() matches
 * table's J(), and only when its L() names a projection. tl rewrites the matching projection with
 * a CBo over the same table, so Ctt references inside it are rebuilt by CBo.tl. It then wraps the
 * result through CzD with a source and an alias.
 */
using System;

namespace ljo230d
{
    internal sealed class CBx : CHo
    {
        private readonly Col table;

        public CBx(Col table)
        {
            this.table = table;
        }

        public bool tq(CQt expression, CQt parent)
        {
            if (!(expression is Ctt))
            {
                return false;
            }

            Ctt column = (Ctt)expression;
            if (column.Xf() != null && !vE.pb(column.Xf().J(), table.J()))
            {
                return false;
            }

            CQE<CQx> projections = table.B().WD().K();
            try
            {
                while (projections.MoveNext())
                {
                    if (vE.pb(column.L(), projections.Current.N()))
                    {
                        return true;
                    }
                }
            }
            finally
            {
                if (projections != null)
                {
                    ((IDisposable)projections).Dispose();
                }
            }

            return false;
        }

        public CQt tl(CQt expression, CQt parent)
        {
            if (!(expression is Ctt))
            {
                return expression;
            }

            Ctt column = (Ctt)expression;
            CQx match = null;
            CoN subquery = table.B();
            CQE<CQx> projections = subquery.WD().K();
            try
            {
                while (projections.MoveNext())
                {
                    CQx projection = projections.Current;
                    if (vE.pb(column.L(), projection.N()))
                    {
                        match = projection;
                        break;
                    }
                }
            }
            finally
            {
                if (projections != null)
                {
                    ((IDisposable)projections).Dispose();
                }
            }

            if (match == null)
            {
                return expression;
            }

            CQx replaced = (CQx)CBG.K(match, (CQt)null, new CBo(table));

            Col source;
            // With XW() entries the source is the projection's Xf(). Otherwise, a column Xf() is
            // rebuilt from the subquery table's e(), g() and U() under the column's own Xf().J().
            if (subquery.XW().B() > 0)
            {
                source = match.Xf();
            }
            else
            {
                source = column.Xf();
                if (source != null)
                {
                    Col subqueryTable = subquery.Wn();
                    source = new Col(subqueryTable.e(), subqueryTable.g(), subqueryTable.U(), source.J());
                }
            }

            // Only a top-level reference keeps its N() as alias. For example, with parent null, a
            // column with N() "x" keeps alias "x", while with a non-null parent the alias is null.
            string alias = parent != null ? null : column.N();

            return new CzD().o(replaced).Y(source).s(alias).e();
        }
    }
}
