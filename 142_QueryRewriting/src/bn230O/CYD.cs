/*
 * Abstract base for the query functions: BW joins two argument arrays into one and passes the
 * result to @or, which each function overrides with its own checks.
 */
namespace bn230O
{
    internal abstract class CYD
    {
        public string BW(string[] first, string[] rest)
        {
            SEr<string> values = new SEr<string>();
            // first may be null or empty and is then skipped; rest is read directly and must not
            // be null.
            if (((first != null) 
                        && (first.Length > 0))) {
                foreach (string value in first) {
                    values.Add(value);
                }
            }

            if ((rest.Length > 0)) {
                string[] remaining = rest;
                foreach (string value in remaining) {
                    values.Add(value);
                }
            }

            string[] args = new string[0];
            args = values.E(typeof(string));
            string result = @or(args);
            return result;
        }
        
        public abstract string @or(string[] args);
    }
}
