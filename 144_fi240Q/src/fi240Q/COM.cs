/*
 * Rewrites a CURDATE call into a CURRENT_DATE call. fY accepts only an OLB that A matches, or one
 * named CURDATE whose D().B() is 0. ft copies D() into the new OLB, and also L() when k() is true.
 */
namespace fi240Q
{
    internal sealed class COM : FOQ , OAI
    {
        public OYx ft(OYZ expression)
        {
            // The cast is not checked, so ft expects an expression that fY has already accepted;
            // any other type throws InvalidCastException.
            OLB function = (OLB)expression;
            OYx replacement;
            bool plain = !function.k();
            if (!plain)
            {
                replacement = new OLB("CURRENT_DATE", function.L(), function.D());
            }
            else
            {
                replacement = new OLB("CURRENT_DATE", function.D());
            }
            return replacement;
        }

        public bool fY(OYZ expression)
        {
            OLB function;
            bool matches;
            bool isFunction = expression is OLB;
            if (!isFunction)
            {
                matches = false;
            }
            else
            {
                function = (OLB)expression;
                matches = A("CURDATE", expression) || (jF.on(expression.C(), "CURDATE") && function.D().B() == 0);
            }
            return matches;
        }		
    }
}
