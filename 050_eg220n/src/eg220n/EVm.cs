/*
 * Turns a two-item NULLIF into CASE. vW requires an EoX named NULLIF with exactly two Y() items.
 * vA returns any other name unchanged.
 */
namespace eg220n
{
    internal sealed class EVm : EmT
    {
        public EID vA(EIJ expression)
        {
            EID result;
            bool matches = cwn.@is("NULLIF", expression.K());
            if (!matches)
            {
                result = expression;
            }
            else
            {
                EoX function = (EoX)expression;
                EIT<EID> arguments = new EIT<EID>();
                arguments.Add(null);
                // Example: NULLIF(a, b) becomes [null, a NotEqual b, a, EqJ(EqD.w())]. The first
                // item is returned while the items differ, and the EqJ literal otherwise.
                EIu condition = new EIu(function.Y().w(0), Enc.NotEqual, function.Y().w(1));
                arguments.Add(condition);
                arguments.Add(function.Y().w(0));
                arguments.Add(new EqJ(EqD.w()));
                // Reads PT() from the input expression, and keeps V() on the CASE only when PT()
                // is false.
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
                result = cwn.@is("NULLIF", ((EIJ)function).K()) && 2 == function.Y().M();
            }
            else
            {
                result = false;
            }
            return result;
        }
    }
}
