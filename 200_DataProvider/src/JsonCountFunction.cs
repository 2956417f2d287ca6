/*
 * Implements JSON_COUNT in two ways. When the first argument is a JsonResponseReader, the second
 * argument is normalized by NormalizePath. CountMatches then expands each [x] into every index and
 * counts the paths for which the reader's g returns true; any failure is logged and gives null.
 * Otherwise all arguments become strings, JsonSumFunction.ExpandPaths expands them, and the
 * non-null entries are counted.
 */
using System;

namespace DataProvider
{
    internal class JsonCountFunction : ScalarFunction
    {

        public JsonCountFunction() : base("JSON_COUNT", 11, 1, 2) { }

        public override object Evaluate(FormulaContext context, object[] args)
        {
            JsonResponseReader jsonObj = null;

            ValidateArguments(args);

            string[] paths = new string[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                object o1 = args[i];
                // Only position 0 can hold a reader; paths[0] then stays null and paths[1] holds
                // the path.
                if (i == 0 && o1 is JsonResponseReader)
                {
                    jsonObj = (JsonResponseReader)o1;
                }
                else
                {
                    paths[i] = Functions.VN(o1, "");
                }
            }

            if (jsonObj != null)
            {
                // A parsed object given as the only argument has no path and gives null.
                if (paths.Length < 2) return null;
                String path = paths[1];
                path = NormalizePath(path);
                try
                {
                    return CountMatches(jsonObj, path);
                }
                catch (Exception e)
                {
                    // The exception is logged at level 3 under LogEntry.FuncErrorLog, but only
                    // when both a data source and its event log exist; the function returns null
                    // either way.
                    IDatabase con = context.GetDataSource();
                    if (con != null)
                    {
                        Logger log = con.GetEventLog();
                        if (log != null)
                        {
                            log.a(3, LogEntry.FuncErrorLog, "{0}: {1}", "JSON_COUNT", ExceptionFormatter.T(e));
                        }
                    }
                    return null;
                }
            }
            else
            {
                // Fewer than two arguments, or a null first string, give null before any
                // expansion.
                if (paths.Length < 2) return null;

                if (paths[0] == null)
                {
                    return null;
                }

                TypeMappingList s = JsonSumFunction.ExpandPaths(paths);
                int totalCnt = 0;
                foreach (object o in s)
                {
                    if (o != null)
                    {
                        totalCnt++;
                    }
                }
                return totalCnt;
            }
        }

        /// <summary>
        /// Paths starting with "$" or "/json" pass through unchanged. Any other path containing "/"
        /// gets the "/json" prefix: for example, "a/b" becomes "/json/a/b" and "/a" becomes
        /// "/json/a". The rest get "$" and a dot, so "a.b" becomes "$.a.b" and ".a" becomes "$.a".
        /// A null path throws at StartsWith.
        /// </summary>
        public static string NormalizePath(string s)
        {
            SqlBuilder sb;
            // An empty string becomes "$".
            if (s.StartsWith("$") || s.StartsWith("/json"))
            {
                return s;
            }
            if (s.IndexOf('/') >= 0)
            {
                sb = new SqlBuilder("/json");
                if (s[0] != '/') sb.NM('/');
            }
            else
            {
                sb = new SqlBuilder("$");
                if (s.Length > 0 && s[0] != '.') sb.NM(".");
            }
            sb.NM(s);
            return sb.ToString();
        }

        private static int CountMatches(JsonResponseReader obj, String path)
        {
            // Each call replaces only the first [x], and the recursive call handles any later [x]
            // in the suffix, which starts three characters after it. For example, "$.a[x].b[x]",
            // with obj.P() giving 2 after obj.l receives "$.a", leads to "$.a[0].b[x]" and
            // "$.a[1].b[x]".
            if (path.Contains("[x]"))
            {
                int result = 0;

                int n = path.Length;
                int arrayIndex = path.IndexOf("[x]");
                String arrayPrefix = StringSlicer.g(path, 0, arrayIndex);
                String arraySuffix = StringSlicer.g(path, arrayIndex + 3, n);
                obj.l(arrayPrefix);
                int arraySize = obj.P();
                for (int i = 0; i < arraySize; i++)
                {
                    SqlBuilder sb = new SqlBuilder();
                    sb.NM(arrayPrefix);
                    sb.NM("[");
                    sb.NM((object)i);
                    sb.NM("]");
                    sb.NM(arraySuffix);
                    int ret = CountMatches(obj, sb.ToString());
                    result += ret;
                }

                return result;
            }
            else
            {
                // Without [x], the path counts 1 when obj.g returns true and 0 otherwise.
                if (obj.g(path))
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
        }

    }
}
