/*
 * Builds a copy of an expression with an optional new alias and a replacement solution. j or m set
 * the alias and AS use, d sets the source expression, and p sets the solution. y builds the result
 * according to the expression's type. The setters return the same instance so calls can chain. d
 * must precede y, since a null expression falls through every type test and y returns null.
 */
namespace rvp220Y
{
    internal sealed class SPe
    {
        /// <summary>
        /// rename the expression
        /// </summary>
        public SPe j(string name)
        {
            alias = name;
            // j always turns AS use on; m lets the caller choose.
            useAs = true;
            SPe builder = this;
            return builder;
        }

        /// <summary>
        /// rename as name with AS option yielding withAs
        /// </summary>
        public SPe m(string name, bool withAs)
        {
            alias = name;
            useAs = withAs;
            SPe builder = this;
            return builder;
        }

        /// <summary>
        /// copy expression from source
        /// </summary>
        public SPe d(IdL source)
        {
            expression = source;
            SPe builder = this;
            return builder;
        }

        /// <summary>
        /// copy solution from source
        /// </summary>
        public SPe p(IRe source)
        {
            solution = source;
            SPe builder = this;
            return builder;
        }

        /// <summary>
        /// build and return new object
        /// </summary>
        public IdL y()
        {
            IdL result;
            
            // For IGP, a set alias rebuilds the call with it and useAs. Without an alias, the call
            // is returned as is when sf() is false, and otherwise rebuilt through the constructor
            // that takes no alias. The solution is never used here.
            if (expression is IGP)
            {
                IGP function = (IGP)expression;
                if (null != alias)
                {
                    result = new IGP(function.F(), alias, function.p(), useAs, function.d());
                }
                else if (!function.sf())
                {
                    result = expression;
                }
                else
                {
                    result = new IGP(function.F(), function.p(), function.d());
                }
            }
            else if (expression is IQb)
            {
                // For IQb, a solution given to p replaces the expression's own sV(); otherwise
                // sV() is reused.
                result = new IQb(null != solution ? solution : ((IQb)expression).sV());
            }
            else if (expression is IGI)
            {
                IGI column = (IGI)expression;
                if (null != alias)
                {
                    // IGI takes the same solution rule, and is rebuilt with the alias and useAs
                    // only when an alias is set; otherwise the two-argument form is used.
                    result = new IGI(null != solution ? solution : column.sV(), column.F(), alias, (IdL)null, useAs);
                }
                else
                {
                    result = new IGI(null != solution ? solution : column.sV(), column.F());
                }
            }
            else if (expression is Idm)
            {
                // Idm is rebuilt with the alias even when it is null, and any solution is ignored.
                result = new Idm(alias, (IQj)((Idm)expression).sB());
            }
            else
            {
                // Other expression types are returned unchanged, ignoring both alias and solution.
                result = expression;
            }
            
            return result;
        }
        
        private string alias = null;
        private bool useAs = false;
        private IdL expression = null;
        private IRe solution = null;
    }
}
