/*
 * Rewrites a COALESCE function call into a CASE call. fQ accepts only an IGP named COALESCE with
 * at least two arguments. fw then builds the CASE argument list from it, carrying E() across only
 * when sf() holds.
 */
namespace rvp220Y
{
    internal sealed class SPX : IaF
    {
        const string COALESCE = "COALESCE";
        const string CASE = "CASE";
        
        public IdL fw(Idj expression)
        {
            IdL result;
            
            if (FtU.Pg(COALESCE, expression.F()))
            {
                IdF<IdL> caseArguments = new IdF<IdL>();
                // The leading null slot is the CASE's first argument, and the condition-and-result
                // pairs follow it.
                caseArguments.Add(null);
                
                IGP function = (IGP)expression;
                // Every argument but the last becomes a pair: the argument NE the IQj built from
                // IQL.o(), then the argument itself. Example: COALESCE(a, b, c) gives null, a NE
                // x, a, b NE x, b, c, where x is that IQj.
                for (int index = 0; index < function.p().sV() - 1; index++)
                {
                    IdL argument = function.p().F(index);
                    IdY condition = new IdY(argument, ImG.NE, new IQj(IQL.o()));
                    caseArguments.Add(condition);
                    caseArguments.Add(argument);
                }
                
                // The last argument is added alone at the end, outside any condition pair.
                caseArguments.Add(function.p().F(function.p().sV() - 1));
                
                if (function.sf())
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
                // Names other than COALESCE come back unchanged.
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
                result = (FtU.Pg(COALESCE, function.F()) && function.p().sV() > 1);
            }
            else
            {
                result = false;
            }
            
            return result;
        }
    }

}
