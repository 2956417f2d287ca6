/*
 * Turns a three-item IIF into CASE. vW requires an EoX named IIF with exactly three Y() items, and
 * vA returns any other name unchanged.
 */
namespace eg220n
{
    internal sealed class EVu : EmT
    {
        public EID vA(EIJ expression)
        {
            EID result;
            bool matches = cwn.@is("IIF", expression.K());
            if (!matches)
            {
                result = expression;
            }
            else
            {
                EoX function = (EoX)expression;
                EIT<EID> arguments = new EIT<EID>();
                // IIF(c, t, f) becomes [null, c, t, f], with the three items copied by position
                // after the leading null.
                arguments.Add(null);
                arguments.Add(function.Y().w(0));
                arguments.Add(function.Y().w(1));
                arguments.Add(function.Y().w(2));
                // Keeps the input's V() on the CASE only when PT() is false.
                matches = !expression.PT();
                if (!matches)
                {
                    result = new EoX("CASE", function.V(), arguments);
                }
                else
                {
                    result = new EoX("CASE", arguments);
                }
            }
            return result;
        }
        public bool vW(EIJ expression)
        {
            bool result;
            bool skip = !(expression is EoX);
            if (!skip)
            {
                EoX function = (EoX)expression;
                result = cwn.@is("IIF", ((EIJ)function).K()) && 3 == function.Y().M();
            }
            else
            {
                result = false;
            }
            return result;
        }
    }
}
