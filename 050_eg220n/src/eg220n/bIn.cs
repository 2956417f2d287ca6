/*
 * Rewrites a single-table select into one or two levels of derived tables when every EGb.ECh
 * option equals EEm.ehh, and defers to bID's rule otherwise. Y builds an outer boo over an inner
 * boo, splitting select items, grouping, ordering and the i() condition between them through
 * bIh.i, bIo.j and bII.g. The name table S maps aggregate functions only in the aggregate pass. bq
 * runs that pass, adds a non-aggregate pass when the statement has an i() condition or Pv()
 * entries, and then keeps only the hidden columns in M().
 */
namespace eg220n
{
    internal class bIn : bIJ
    {
        /// <summary>
        /// Maps upper-cased function names to the function the outer query applies over the inner
        /// result. It is passed to bIh.i only in the aggregate pass, where a name missing from it
        /// makes the rewrite fail.
        /// </summary>
        private static bhw<string, string> S;

        static bIn()
        {
            S = new bhw<string, string>();
            S.K("\x0043\x004F\x0055\x004E\x0054", "\x0053\x0055\x004D");
            S.K("\x0053\x0055\x004D", "\x0053\x0055\x004D");
            S.K("\x004D\x0049\x004E", "\x004D\x0049\x004E");
            S.K("\x004D\x0041\x0058", "\x004D\x0041\x0058");
        }

        public bIn(bIw context)
            : base(context)
        {
        }

        public override bool El()
        {
            return false;
        }

        /// <summary>
        /// Builds the two-level form of statement. Both boo objects start from statement: the inner
        /// loses V(), w() and f(), and the outer loses its vq and f values. The outer then reads
        /// from the inner as a derived table named from statement's B() alias and first table's
        /// i(). Returns null when bIh.i rejects a select item.
        /// </summary>
        private static boo Y(bIw context, ERm statement, bool aggregate)
        {
            var where = statement.i();
            var outer = new boo(statement);
            var inner = new boo(statement);
            inner.V(null);
            inner.w(null);
            inner.f(null);
            outer.vq(null);
            outer.f(null);
            var alias = ((EnZ)statement).B();
            var name = statement.XG().i();
            var subquery = new ERZ((ERR)inner, alias, name);
            outer.vC(subquery);

            var selected = inner.Xz();
            var outerColumns = new EIT<EIJ>();
            outer.vy(outerColumns);
            var innerColumns = new EIT<EIJ>();
            inner.vy(innerColumns);
            // outer.M() receives the functions that are handled as aggregates.
            if (!bIh.i(context, selected, subquery, outerColumns, innerColumns, aggregate ? S : null, outer.M()))
            {
                return null;
            }

            var groupBy = bIo.j(context, inner.Pv(), subquery, outerColumns, innerColumns, aggregate ? S : null, outer.M());
            outer.vF(groupBy);

            if (aggregate)
            {
                var orderBy = inner.Ph();
                var outerOrderBy = new EIT<EID>();
                // An ordering column not found by name among the inner outputs is added to the
                // inner list when no marker column is present, and the outer orders by a new
                // reference to its V(). A column that is found is used as it is.
                foreach (var item in orderBy)
                {
                    if (!(item is EIJ))
                    {
                        outerOrderBy.Add(item);
                        continue;
                    }

                    bool found = false;
                    bool hasWildcard = false;
                    var column = (EIJ)item;
                    foreach (var innerColumn in innerColumns)
                    {
                        if (!found && bRh.s(innerColumn.V(), column.K()))
                        {
                            found = true;
                        }

                        if (!hasWildcard && bRh.s(innerColumn.K(), "\x002A"))
                        {
                            hasWildcard = true;
                        }
                    }

                    if (!found)
                    {
                        if (!hasWildcard)
                        {
                            innerColumns.Add((EIJ)column.XS());
                        }

                        outerOrderBy.Add(new Eow(column.V()));
                    }
                    else
                    {
                        outerOrderBy.Add(column);
                    }
                }

                outer.c(outerOrderBy, inner.Pb());
            }
            else
            {
                // The non-aggregate pass drops ordering at the outer level.
                outer.c(new EIT<EID>(), false);
            }

            if (where == null)
            {
                return outer;
            }

            // In the aggregate pass the rewritten condition is set through f(); otherwise it is
            // set through vq().
            var condition = bII.g(context, where, subquery, outerColumns, innerColumns, aggregate ? S : null, outer.M());
            if (aggregate)
            {
                outer.f(condition);
            }
            else
            {
                outer.vq(condition);
            }

            return outer;
        }

        protected override ERR bq(bIw context)
        {
            var statement = context.t();
            if (!(statement is ERm))
            {
                return null;
            }

            // Y produces boo objects, so a statement already rewritten here is not handled again.
            if (statement is boo)
            {
                return null;
            }

            var options = context.f(EGb.ECh);
            // Without options, or with any option other than EEm.ehh, bID's rule, reached through
            // bIJ, handles the statement.
            if (options == null || options.Xb() == 0)
            {
                return base.bq(context);
            }

            foreach (var option in options)
            {
                if (option != EEm.ehh)
                {
                    return base.bq(context);
                }
            }

            var tables = ((ERm)statement).p();
            var firstTable = tables != null && tables.M() > 0 ? tables.w(0) : null;
            // Exactly one table, with VG() false, is required; zero tables or more than one yield
            // null.
            if (!(firstTable != null && tables.M() <= 1 && !firstTable.VG()))
            {
                return null;
            }

            var rewritten = Y(context, (ERm)statement, true);
            if (rewritten == null)
            {
                return null;
            }

            // These tests read the original statement. The second pass wraps the aggregate result
            // once more, and its boo type does not block Y, which is called directly.
            if (((ERm)statement).i() != null || ((ERm)statement).Pv().M() > 0)
            {
                rewritten = Y(context, rewritten, false);
                if (rewritten == null)
                {
                    return null;
                }
            }

            var hiddenColumns = new EIT<EIJ>();
            // Only entries whose V() starts with the fixed string that is also given to bIS.a for
            // hidden aliases are kept in M(); an entry with a null V() is dropped.
            foreach (var column in rewritten.M())
            {
                if (column.V() != null && column.V().StartsWith("\x0048\x0050\x0043\x0030\x0031\x0032\x0033\x0034\x0035\x0036\x0037\x0038\x0039"))
                {
                    hiddenColumns.Add(column);
                }
            }

            rewritten.M().Clear();
            rewritten.M().p(hiddenColumns);
            return rewritten;
        }
    }
}
