/*
 * Pushes a single-table select into a derived table and rewrites its i() condition so that column
 * references point at the derived table's output names. g is the shared helper for that rewrite:
 * it collects columns with bIh.V, maps them to aliases with bIh.F, and substitutes them with R. bq
 * builds inner and outer copies, moves the select list into the inner one, and applies the same
 * three steps.
 */
namespace eg220n
{
    internal class bII : bIn
    {
        public bII(bIw context)
            : base(context)
        {
        }

        private static EIq R(EIq condition, bhw<EIJ, EIJ> replacements)
        {
            EIq result = (EIq)bIh.V(condition, replacements);
            return result;
        }

        public static EIq g(bIw context, EIq condition, ERZ table, EIT<EIJ> outerColumns, EIT<EIJ> innerColumns, bhw<string, string> aggregates, EIT<EIJ> aggregateColumns)
        {
            if (condition == null)
            {
                return null;
            }

            // Items from EGb.ECi limit which parts of the condition are taken as whole columns.
            // outerColumns and innerColumns may grow while F adds hidden columns.
            var excluded = context.f(EGb.ECi);
            var columns = new EIT<EIJ>();
            bIh.V(condition, excluded, columns, context, true);
            var replacements = bIh.F(context, columns, table, outerColumns, innerColumns, aggregates, aggregateColumns);
            var result = R(condition, replacements);
            return result;
        }

        protected override ERR bq(bIw context)
        {
            var statement = context.t();
            if (!(statement is ERm))
            {
                return null;
            }

            var tables = ((ERm)statement).p();
            // Only a statement with exactly one table, for which VG() is false, is handled; any
            // other statement yields null.
            if (!(tables != null && tables.M() == 1 && !tables.w(0).VG()))
            {
                return null;
            }

            // outer is built from inner's XS() result and then emptied of filter, source, tables
            // and ordering, apart from inner's Pb() flag, so that it can be refilled around the
            // derived table.
            var inner = (ERm)statement.XS();
            var outer = (ERm)inner.XS();
            outer.vq(null);
            outer.vC(null);
            outer.c(new EIT<EID>(), inner.Pb());
            outer.a(new EIT<ERZ>());

            inner.V(null);
            inner.w(null);
            inner.vF(new EIT<ERw>());
            inner.f(null);
            var innerColumns = inner.Xz();
            var outerColumns = new EIT<EIJ>();
            // Each inner output is exposed by the outer select as a reference whose name and alias
            // are both that inner column's V().
            foreach (var column in innerColumns)
            {
                outerColumns.Add(new Eow(column.V(), column.V()));
            }

            outer.vy(outerColumns);

            var where = outer.i();
            var excluded = context.f(EGb.ECi);
            var columns = new EIT<EIJ>();
            bIh.V(where, excluded, columns, context, true);

            var name = tables.w(0).i();
            var alias = tables.w(0).x();
            var subquery = new ERZ((ERR)inner, alias, name);
            outer.vC(subquery);

            // F may append hidden columns to innerColumns, so the select list is set on inner
            // again only after this call.
            var replacements = bIh.F(context, columns, subquery, outerColumns, innerColumns, null, new EIT<EIJ>());

            inner.vy(innerColumns);
            var condition = R(where, replacements);
            outer.vq(condition);
            outer.f(null);

            return outer;
        }
    }
}
