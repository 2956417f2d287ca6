/*
 * Rewrites an IF call into a CASE call by putting a null slot in front of its unchanged arguments.
 * fQ accepts any IGP named IF, with no argument count check.
 */
using System;

namespace rvp220Y
{
    internal sealed class SPm : IaF
    {
        const string IF = "IF";
        const string CASE = "CASE";
        public IdL fw(Idj expression)
        {
            IGP function = (IGP)expression;
            IdF<IdL> caseArguments = new IdF<IdL>();
            // Unlike the other rewriters here, fw always passes E() to the CASE constructor
            // whatever sf() returns, and casts to IGP without checking the name.
            caseArguments.Add(null);
            
            IdS<IdL> enumerator = function.p().sR();
            try
            {
                while (enumerator.MoveNext())
                {
                    caseArguments.Add(enumerator.Current);
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((System.IDisposable)enumerator).Dispose();
                }
            }
            
            IGP result = new IGP(CASE, function.E(), caseArguments);
            
            return result;
        }

        public bool fQ(Idj expression)
        {
            bool result = expression is IGP && FtU.Pg(IF, expression.F());
            return result;
        }
    }
}
