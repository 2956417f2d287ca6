/*
 * Turns an IF function into a CASE function. vW accepts only an EoX whose K() matches "IF" by
 * cwn.@is. vA then copies every Y() item of that function behind a leading null and wraps the
 * list, with the function's V(), in an EoX named "CASE".
 */
using System;

namespace eg220n
{
    internal sealed class EVG : EmT
    {
        public EID vA(EIJ expression)
        {
            // vA relies on vW having accepted the input, because a non-EoX argument throws
            // InvalidCastException at this cast.
            EoX function = (EoX)expression;
            EIT<EID> arguments = new EIT<EID>();
            // The null takes the first slot ahead of the copied items, the same leading slot the
            // NULLIF, COALESCE and IIF rewrites build.
            arguments.Add(null);
            EIS<EID> enumerator = function.Y().Q();
            try
            {
                while (enumerator.MoveNext())
                {
                    EID argument = enumerator.get_Current();
                    arguments.Add(argument);
                }
            }
            finally
            {
                bool skip = enumerator == null;
                if (!skip)
                {
                    ((System.IDisposable)enumerator).Dispose();
                }
            }
            EoX caseExpression = new EoX("CASE", function.V(), arguments);
            EID result = caseExpression;
            return result;
        }
        public bool vW(EIJ expression)
        {
            bool result = expression is EoX && cwn.@is("IF", expression.K());
            return result;
        }
    }
}
