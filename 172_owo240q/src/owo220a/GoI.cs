namespace owo220a
{
    /*  Decides how CAST expressions are rendered for Snowflake. */
    internal class GoI : XkL
    {

        public override @do cA(XoV source)
        { // Occurs wherever a new object is constructed.
            // Casts to timestamp are built with XkA.M. Every other cast is built with XkA.N.
            bool fTS = this.IsNotTimestampCast(source);
            string ors = source.k();
            @do newExpr;
            if (fTS)
            {
                newExpr = XkA.N(ors);
            }
            else
            {
                newExpr = XkA.M(ors);
            }
            return newExpr;
        }

        public override @do Yn(string scalarFunc, int forcedDataType, string targetFieldName)
        {
            @do newExpr;
            // Only a scalar function named CAST is replaced. All other names return null.
            if (!IF.Uq(scalarFunc) && IF.Uj(scalarFunc, "CAST"))
            {
                // CAST as a scalar function is replaced so that the cast
                // is left implicit.
                newExpr = new QN();
            }
            else
            {
                newExpr = null;
            }
            return newExpr;
        }

        public override void cE(@do a)
        {
            // Nothing to do here.
        }

        public override bool Yl(Xjm source, XoV targetExpr)
        {
            bool fTS = this.IsNotTimestampCast(targetExpr);
            return fTS;
        }

        private bool IsNotTimestampCast(XoV a)
        {
            string ors = a.k();
            XpI myExpr;
            if (IF.Uj(ors, "CAST"))
            {
                // Only the two-argument form CAST(expr, type) is checked, using the type argument
                // at index 1.
                if (a.y().o() >= 2)
                { // Handle CAST(expr,type).
                    myExpr = a.y().b(1);
                    if (IF.Uj(myExpr.dT().h(null), "timestamp"))
                    { // timestamp needs to be allowed.
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
