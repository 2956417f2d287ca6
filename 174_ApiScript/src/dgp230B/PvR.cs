/*
 * Rewrites column references that name an alias from the select list. The constructor gathers the
 * columns whose sj() is true. wB swaps a PLX that has no sw() for the expression built from the
 * aliased column whose X() matches the reference's U(). Expressions that are not PLX go to the
 * base wB.
 */
namespace dgp230B
{
    internal sealed class PvR : uQ
    {
        private readonly PTk<PTG> selectColumns;

        /// <summary>
        /// Stays null when no column has sj() true, which makes wB return every expression
        /// unchanged.
        /// </summary>
        private PTk<PTG> aliasedColumns;

        public PvR(PTk<PTG> columns)
        {
            selectColumns = columns;
            foreach (PTG current in selectColumns.o())
            {
                PTG column = current;
                if (!column.sj())
                {
                    continue;
                }

                if (null == aliasedColumns)
                {
                    aliasedColumns = new PTk<PTG>();
                }

                aliasedColumns.Add(column);
            }
        }

        protected override PTG wB(PTG expression)
        {
            if (null == aliasedColumns)
            {
                return expression;
            }

            if (!(bas.h() || bas.D().H == (PMQ) 0))
            {
                return expression;
            }

            // Only stage (PMQ) 6 is rewritten, and only under the bas condition checked above.
            if (baq != (PMQ) 6)
            {
                return expression;
            }

            if (expression is PLX)
            {
                // A reference that already carries sw() is left as is; only references without it
                // are matched.
                if (expression.sw() != null)
                {
                    return expression;
                }

                PTG match = null;
                // The first match wins: with aliased columns x and y both having X() equal to the
                // reference's U(), x is used.
                foreach (PTG current in aliasedColumns.o())
                {
                    PTG column = current;
                    if (Ga.uQ(column.X(), expression.U()))
                    {
                        match = column;
                        break;
                    }
                }

                if (match != null)
                {
                    // The replacement is a new expression produced by PZM from the matched column,
                    // not the column instance itself.
                    expression = (PTG) new PZM().k(match).W();
                }

                return expression;
            }

            return base.wB(expression);
        }
    }
}
