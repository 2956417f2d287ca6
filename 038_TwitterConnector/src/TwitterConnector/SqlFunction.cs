/*
 * Base class for the SQL functions: EvaluateArguments joins a1 and then a2 into one array and
 * passes it to the subclass's Invoke, returning its text result.
 */
namespace TwitterConnector
{
    abstract class SqlFunction
    {
        public string EvaluateArguments(string[] a1, string[] a2)
        {
            List2<string> args = new List2<string>();

            if (a1 != null && a1.Length > 0)
            {
                foreach (string a in a1)
                {
                    args.Add(a);
                }
            }

            // a2 must not be null, while a1 may be null; an empty array adds nothing.
            if (a2.Length > 0)
            {
                foreach (string a in a2)
                {
                    args.Add(a);
                }
            }

            string[] _args = new string[0];
            _args = args.b(typeof(string));

            string result = Invoke(_args);
            return result;
        }

        public abstract string Invoke(string[] name);
    }
}
