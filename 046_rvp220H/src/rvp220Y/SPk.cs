/*
 * Rewrites a constant whose literal text starts with @@ into a SYSTEM_VARIABLE call. fQ accepts
 * only an Idm whose sB() passes IaI.C and has non-null text with that prefix. fw wraps that text
 * in a new IQU.String IQj as the call's single argument.
 */
using System;

namespace rvp220Y
{
    internal sealed class SPk : IaF
    {
        const string SYSTEM_VARIABLE = "SYSTEM_VARIABLE";
        const string SYSTEM_VARIABLE_PREFIX = "@@";

        public IdL fw(Idj expression)
        {
            // The cast to IQj relies on fQ having accepted the expression; the literal is rebuilt
            // as IQU.String with the same d() value.
            IQj literal = (IQj)expression.sB();
            IdF<IdL> arguments = new IdF<IdL>();
            
            literal = new IQj(IQU.String, literal.d());
            
            arguments.Add(literal);
            IdL result;

            // The expression's E() is carried to the new call only when sf() holds.
            if (expression.sf())
            {
                result = new IGP(SYSTEM_VARIABLE, expression.E(), arguments);
            }
            else
            {
                result = new IGP(SYSTEM_VARIABLE, arguments);
            }

            return result;
        }

        // return true if the expression is a system variable literal
        public bool fQ(Idj expression)
        {
            bool result;

            if (expression is Idm)
            {
                Idm constant = (Idm)expression;
                
                if (IaI.C(constant.sB()))
                {
                    IQj literal = (IQj)constant.sB();
                    string text = literal.d();
                    
                    result = text != null && text.StartsWith(SYSTEM_VARIABLE_PREFIX);
                }
                else
                {
                    result = false;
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
