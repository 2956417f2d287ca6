/*
 * Rewrites NULLIF(a, b) into a CASE call whose arguments are null, a EQ b, a, and an IQj built
 * from IQL.o(). fQ accepts only an IGP named NULLIF with exactly two arguments.
 */
namespace rvp220Y
{
    internal sealed class SPt : IaF
    {
        const string NULLIF = "NULLIF";
        const string CASE = "CASE";
        
        public IdL fw(Idj expression)
        {
            IdL result;
            
            if (FtU.Pg(NULLIF, expression.F()))
            {
                IGP function = (IGP)expression;
                IdF<IdL> caseArguments = new IdF<IdL>();
                caseArguments.Add(null);
                // The condition compares the first argument with the second. The first argument
                // follows as that condition's result, and the IQL.o() literal comes last, alone.
                IdY condition = new IdY(function.p().F(0), ImG.EQ, function.p().F(1));
                caseArguments.Add(condition);
                caseArguments.Add(function.p().F(0));
                caseArguments.Add(new IQj(IQL.o()));
                
                // The expression's E() is carried to the CASE call only when sf() holds.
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
                result = (FtU.Pg(NULLIF, function.F()) && 2 == function.p().sV());
            }
            else
            {
                result = false;
            }
            
            return result;
        }
    }
}
