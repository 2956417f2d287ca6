namespace owo220a
{
    /* Handles preprocessing of SQL.
     * 
     * Walks an entire SQL tree before it is turned into a Snowflake query and
     * stops the traversal at CAST expressions.
     */
    internal class GoE : Xkj
    {
        private XLm statement = null; // Holds the SQL statement being traversed.

        protected internal override Xkd TP(XjL query)
        {
            // The statement is saved before the base traversal runs, so the overrides below can
            // see it.
            this.statement = query;
            Xkd baseRet = base.TP(query);
            return baseRet;
        }

        protected internal override bool TT(XpY direction)
        {
            // Only XoV nodes named CAST stop the traversal. All other nodes go to the base
            // visitor.
            if (!(direction is XoV))
            {
                return base.TT(direction);
            }
            else
            {
                if (!this.IsNotCast((XoV)direction))
                {
                    return false;
                }
                else
                {
                    return base.TT(direction);
                }
            }
        }

        /* CAST expressions are not traversed further; everything else is
         * handed on to the base visitor.
         */
        protected internal override bool Tn(XpI targetExpr)
        {
            if (targetExpr is XoV)
            {
                if (!this.IsNotCast((XoV)targetExpr))
                {
                    return false;
                }
            }
            return base.Tn(targetExpr);
        }

        protected internal override bool TJ(XpI targetExpr)
        {
            if (targetExpr is XoV)
            {
                // Same CAST check as IsNotCast, written inline.
                if (IF.Uj("CAST", ((XoV)targetExpr).k()))
                {
                    return false;
                }
            }
            return base.TJ(targetExpr);
        }

        private bool IsNotCast(XoV i)
        {
            if (!IF.Uj(i.k(), "CAST"))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
