/*
 * Rewrites a three-argument IIF call into a CASE call whose argument list is a null slot followed
 * by the IIF arguments in their original order, carrying E() across only when sf() holds.
 */
namespace rvp220Y
{
    internal sealed class SPY : IaF
    {
        const string IIF = "IIF";
        const string CASE = "CASE";
        
        public IdL fw(Idj expression)
        {
            IdL result;
            
            if (FtU.Pg(IIF, expression.F()))
            {
                IGP function = (IGP)expression;
                IdF<IdL> caseArguments = new IdF<IdL>();
                // fw reads indexes 0 to 2 without a count check, so it relies on fQ having limited
                // matches to exactly three arguments.
                caseArguments.Add(null);
                caseArguments.Add(function.p().F(0));
                caseArguments.Add(function.p().F(1));
                caseArguments.Add(function.p().F(2));
                
                if (expression.sf())
                {
                    result = new IGP(CASE, function.E(), caseArguments);
                }
                else
                {
                    result = new IGP(CASE, caseArguments);
                }
            }
            else
            {
                // Names other than IIF are returned as they are.
                result = expression;
            }
            
            return result;
        }
        
        public bool fQ(Idj expression)
        {
            bool result;
            
            if (expression is IGP)
            {
                IGP function = (IGP)expression;
                result = (FtU.Pg(IIF, function.F()) && 3 == function.p().sV());
            }
            else
            {
                result = false;
            }
            
            return result;
        }
    }
}
