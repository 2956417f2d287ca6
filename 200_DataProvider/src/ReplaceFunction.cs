/*
 * Replaces occurrences of a search text inside a source text through StringUtil.ty. All three
 * arguments are checked with IsTrueValue first, then the two texts are checked with StringUtil.vO.
 */
namespace DataProvider {
    
    
    /// <summary>
    /// The REPLACE function returns the string with every occurrence of the search expression replaced with the new expression.
    /// </summary>
    internal class ReplaceFunction : ScalarFunction {
        
        public ReplaceFunction() : 
                base("REPLACE", 16, 3, 3) {
        }
        
        public override object Evaluate(FormulaContext context, object[] args) {
            ValidateArguments(args);
            string text;
            string search;
            object result;
            // Any argument for which IsTrueValue reports true makes the result null.
            bool check = (((IsTrueValue(args[0]) == false) 
                        && (IsTrueValue(args[1]) == false)) 
                        && (IsTrueValue(args[2]) == false));
            if ((check == false)) {
                result = null;
            }
            else {
                text = ScalarFunction.Functions.VN(args[0], null);
                // The source is tested before the search text, so a source that passes vO gives
                // null even when the search text passes too.
                check = StringUtil.vO(text);
                if ((check == true)) {
                    result = null;
                }
                else {
                    search = ScalarFunction.Functions.VN(args[1], null);
                    check = StringUtil.vO(search);
                    if ((check == true)) {
                        // When vO is true for the search text, the result is the replacement
                        // argument's text on its own and the source is discarded.
                        result = ScalarFunction.Functions.VN(args[2], null);
                    }
                    else {
                        text = StringUtil.ty(text, search, ScalarFunction.Functions.VN(args[2], null));
                        result = text;
                    }
                }
            }
            return result;
        }
    }
}
