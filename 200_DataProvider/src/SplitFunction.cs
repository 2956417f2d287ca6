/*
 * Picks one field from a text divided on a single separator character. It turns a 1-based or
 * negative position into an array index and returns null when any argument is rejected or the
 * index falls outside the parts.
 */
namespace DataProvider {
    /// <summary>
    /// Splits the expression into substrings using the specified separator and returns the substring at the specified 1-based position. A negative position counts from the end.
    /// </summary>
    internal class SplitFunction : ScalarFunction {
        
        public SplitFunction() : 
                base("SPLIT", 16, 3, 3) {
        }
        
        public override object Evaluate(FormulaContext context, object[] args) {
            ValidateArguments(args);
            string text;
            string separator;
            int position;
            string[] parts;
            object result;
            bool check = (((IsTrueValue(args[0]) == false) 
                        && (IsTrueValue(args[1]) == false)) 
                        && (IsTrueValue(args[2]) == false));
            if ((check == false)) {
                result = null;
            }
            else {
                text = ScalarFunction.Functions.VN(args[0], null);
                separator = ScalarFunction.Functions.VN(args[1], null);
                // An empty separator would leave no first character to read below, and this check
                // returns null whenever vO is true for it.
                check = (StringUtil.vO(separator) == true);
                if ((check == true)) {
                    result = null;
                }
                else {
                    position = ScalarFunction.Functions.Vi(args[2], 1);
                    // Only separator[0] is passed to StringUtil.Ui, so any later characters of a
                    // longer separator have no effect.
                    parts = StringUtil.Ui(text, separator[0]);
                    check = (position >= 0);
                    if ((check == false)) {
                        // A negative position counts back from the end: with three parts, -1
                        // becomes index 2 and -3 becomes index 0.
                        position = (position + parts.Length);
                    }
                    else {
                        // A positive position is 1-based, so 1 becomes index 0. Position 0 becomes
                        // -1 and yields null below.
                        position = (position - 1);
                    }
                    // The bounds test covers both directions, so -4 with three parts gives index
                    // -1 and 5 gives index 4, and both yield null.
                    check = ((position >= 0) 
                                && (position < parts.Length));
                    if ((check == false)) {
                        result = null;
                    }
                    else {
                        result = parts[position];
                    }
                }
            }
            return result;
        }
    }
}
