/*
 * Base class for the query functions. Each subclass implements Evaluate over an array of string
 * arguments, and EvaluateWithArgs merges two argument arrays into one before calling it.
 */
namespace QueryEngine
{
    internal abstract class SqlFunctionBase
    {
        // Methods
        public string EvaluateWithArgs(string[] first, string[] rest) {
            TypedList<string> list = new TypedList<string>();
            // first may be null or empty and is then skipped, but rest must not be null. Example:
            // ["a"] and ["b", "c"] call Evaluate(["a", "b", "c"]).
            if ((first != null) && (first.Length > 0)) {
                foreach (string str in first) {
                    list.Add(str);
                }
            }
            if (rest.Length > 0) {
                foreach (string str2 in rest) {
                    list.Add(str2);
                }
            }
            string result = this.Evaluate((string[]) list.ToTypedArray(typeof(string)));
            return result;
        }
        public abstract string Evaluate(string[] args);
    }
}
