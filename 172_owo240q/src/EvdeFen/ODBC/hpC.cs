/*
 * Rewrites a comparison expression so that its column references point at one of two tables given
 * at construction. Ld handles gfS nodes whose sides are a gbN column and a gmO operand, or two gmO
 * operands. Every other shape, and any case the branches do not return from, goes to base.Ld
 * unchanged.
 */
namespace EVDEFEN.ODBC
{
    internal sealed class hpC : dT
    {
        private gAX primaryTable;
        private gAX secondaryTable;

        public hpC(gAX primaryTable, gAX secondaryTable)
        {
            this.primaryTable = primaryTable;
            this.secondaryTable = secondaryTable;
        }
        protected override gfq Ld(gfq expression)
        {
            if (expression is gfS)
            {
                gfS comparison = (gfS)expression;
                gfN left = comparison.D();
                gfN right = comparison.N();
                // With the column on the left, the result always starts with the secondary table's
                // column. When operand.H() holds, it is compared with the same-named column of the
                // primary table. When operand.Ih() holds instead, it is compared with the operand
                // itself.
                if (left is gbN)
                {
                    if (right is gmO)
                    {
                        gbN column = (gbN)left;
                        gmO operand = (gmO)right;
                        if (operand.H())
                        {
                            return new gfS(new gbN(this.secondaryTable, column.c()), comparison.V(), new gbN(this.primaryTable, column.c()));
                        }
                        if (operand.Ih())
                        {
                            return new gfS(new gbN(this.secondaryTable, column.c()), comparison.V(), operand);
                        }
                    }
                }
                else if (right is gbN)
                {
                    // With the column on the right, the roles flip: the result starts with the
                    // primary table's column. When H() holds, the other side becomes the secondary
                    // table's column.
                    if (left is gmO)
                    {
                        gbN column = (gbN)right;
                        gmO operand = (gmO)left;
                        if (operand.H())
                        {
                            return new gfS(new gbN(this.primaryTable, column.c()), comparison.V(), new gbN(this.secondaryTable, column.c()));
                        }
                        if (operand.Ih())
                        {
                            return new gfS(new gbN(this.primaryTable, column.c()), comparison.V(), operand);
                        }
                    }
                }
                else if ((left is gmO) && (right is gmO))
                {
                    // When both sides are operands, the one whose H() holds becomes a
                    // secondary-table column named by its R() and is compared with the other
                    // operand. The first operand is tested first, so the second test runs only if
                    // the first fails.
                    gmO first = (gmO)left;
                    gmO second = (gmO)right;
                    if (first.H() && right.Ih())
                    {
                        return new gfS(new gbN(this.secondaryTable, first.R()), comparison.V(), right);
                    }
                    if (second.H() && left.Ih())
                    {
                        return new gfS(new gbN(this.secondaryTable, second.R()), comparison.V(), left);
                    }
                }
            }
            return base.Ld(expression);
        }
    }
}
