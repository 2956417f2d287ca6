/*
 * Rewrites a CHARACTER_LENGTH call into a CHAR_LENGTH call. fY accepts only an OLB that A matches,
 * or one matched by name. ft carries over D(), and also L() when k() is true.
 */
namespace fi240Q
{
    internal sealed class COR : FOQ , OAI
    {		
        public OYx ft(OYZ expression)
        {
            OLB function = (OLB)expression;
            OYx replacement;
            bool plain = !function.k();
            if (!plain)
            {
                replacement = new OLB("CHAR_LENGTH", function.L(), function.D());
            }
            else
            {
                replacement = new OLB("CHAR_LENGTH", function.D());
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
                // Unlike the CURTIME and CURDATE rules, the name-only match here needs D().B() to
                // be exactly 1, not 0.
                matches = A("CHARACTER_LENGTH", expression) || (jF.on(expression.C(), "CHARACTER_LENGTH") && (1 == function.D().B()));
            }
            return matches;
        }		
    }
}
