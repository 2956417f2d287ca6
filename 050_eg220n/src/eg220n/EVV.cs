/*
 * Turns COALESCE into CASE. vW accepts an EoX named COALESCE with more than one Y() item. vA
 * returns any other name unchanged, and for COALESCE builds a CASE list that tests each item but
 * the last against an EqJ made from EqD.w(), in order.
 */
namespace eg220n
{
    internal sealed class EVV : EmT
    {
        public EID vA(EIJ expression)
        {
            EID result;
            bool matches = cwn.@is("COALESCE", expression.K());
            if (!matches)
            {
                result = expression;
            }
            else
            {
                EIT<EID> arguments = new EIT<EID>();
                arguments.Add(null);
                EoX function = (EoX)expression;
                // Example: COALESCE(a, b, c) becomes [null, a IsNot e, a, b IsNot e, b, c], where
                // e is the EqJ. The last item is added after the loop with no test of its own.
                for (int index = 0;
                    index < function.Y().M() - 1;
                    index++)
                {
                    EID argument = function.Y().w(index);
                    EIu condition = new EIu(argument, Enc.IsNot, new EqJ(EqD.w()));
                    arguments.Add(condition);
                    arguments.Add(argument);
                }
                arguments.Add(function.Y().w(function.Y().M() - 1));
                // The function's V() is carried onto the CASE only when PT() is false.
                matches = !function.PT();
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
                result = cwn.@is("COALESCE", ((EIJ)function).K()) && function.Y().M() > 1;
            }
            else
            {
                result = false;
            }
            return result;
        }
    }
}
