/*
 * Rewrites a column whose Pm() literal text begins with "@@" into a SYSTEM_VARIABLE function. vW
 * checks the type, Emw.R and the prefix, and vA wraps the text in a String EqJ as the only
 * argument. Unlike the CASE rewrites, there is no leading null slot.
 */
using System;

namespace eg220n
{
    internal sealed class EVy : EmT
    {
        public EID vA(EIJ expression)
        {
            // Assumes vW has accepted the input: Pm() must be an EqJ, or this cast throws.
            EqJ literal = (EqJ)expression.Pm();
            EIT<EID> arguments = new EIT<EID>();
            arguments.Add(new EqJ(Eqn.String, literal.Y()));
            EID result;
            // The function keeps the input's V() only when PT() is false.
            bool hasAlias = !expression.PT();
            if (!hasAlias)
            {
                result = new EoX("SYSTEM_VARIABLE", expression.V(), arguments);
            }
            else
            {
                result = new EoX("SYSTEM_VARIABLE", arguments);
            }
            return result;
        }
        public bool vW(EIJ expression)
        {
            bool result;
            bool skip = !(expression is EIG);
            if (!skip)
            {
                EIG column = (EIG)expression;
                // Emw.R must return true before Pm() is cast to EqJ, so a false result rejects the
                // column before the cast.
                skip = Emw.R(column.Pm());
                if (!skip)
                {
                    result = false;
                }
                else
                {
                    EqJ literal = (EqJ)column.Pm();
                    string text = literal.Y();
                    // A null text is rejected before StartsWith is called, so a text such as "@@X"
                    // is accepted and "X" is not.
                    skip = text == null || !text.StartsWith("@@");
                    if (!skip)
                    {
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                }
            }
            else
            {
                result = false;
            }
            return result;
        }
    }
}
