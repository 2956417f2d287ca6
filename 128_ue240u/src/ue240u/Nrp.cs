/*
 * Implements JSON_COUNT. When the first argument is an Iq object, X normalises the second into a
 * path starting with "$" or "/json". CountMatches then walks that path, expanding each [x] over
 * its indexed elements and summing the matches; failures are logged and turned into null.
 * Otherwise every argument is converted to a string, and the non-null items that NrD.P yields are
 * counted.
 */
using System;

namespace ue240u
{
    internal class Nrp : Clr
    {

        public Nrp()
            : base("JSON_COUNT", 11, 1, 2)
        {
        }

        public override Object Sh(CNH context, Object[] args)
        {
            Iq json = null;
            n(args);
            // Slot 0 stays null when the first argument is an Iq. Every other slot gets the result
            // of K.SM called with "" as its second argument.
            string[] args2 = new string[args.Length];
            int pos = 0;
            while (pos < args.Length)
            {
                object argValue = args[pos];
                if (pos == 0 && argValue is Iq)
                {
                    json = (Iq)argValue;
                }
                else
                {
                    args2[pos] = K.SM(argValue, "");
                }
                pos++;
            }

            if (json != null)
            {
                // A JSON object given as the only argument has no path and gives null.
                if (args2.Length < 2) return null;
                string path = args2[1];
                path = X(path);
                try
                {
                    return CountMatches(json, path);
                }
                catch (Exception e)
                {

                    pb context2 = context.hV();
                    if (context2 != null)
                    {
                        FA logger = context2.Su();
                        if (logger != null)
                        {
                            logger.w(3, eD.Vp, "{0}: {1}", "JSON_COUNT", IvY.X(e));
                        }
                    }
                    return null;
                }
            }
            else
            {
                if (args2.Length < 2)
                {
                    return null;
                }

                if (args2[0] == null)
                {
                    return null;
                }

                // In this branch the path is not normalised by X, and NrD.P receives every
                // argument, including the first.
                IFZ iterable = NrD.P(args2);
                int count = 0;
                foreach (object o in iterable)
                {
                    if (o == null)
                    {
                        continue;
                    }
                    count++;
                }
                return count;
            }
        }

        /// <summary>
        /// Leaves a path that starts with "$" or "/json" unchanged. A path containing '/' gets
        /// "/json" and a leading slash if it lacks one; any other path gets "$" and a dot unless it
        /// already starts with '.'. For example, "a.b" becomes "$.a.b", "a/b" becomes "/json/a/b"
        /// and ".a" becomes "$.a". The argument must not be null.
        /// </summary>
        public static string X(string a)
        {
            Ieu sb;
            // An empty string becomes "$".
            if (!a.StartsWith("$") && !a.StartsWith("/json"))
            {
                sb = null;
                if (a.IndexOf('/') >= 0)
                {
                    sb = new Ieu("/json");
                    if (a[0] != '/')
                    {
                        sb.Gc('/');
                    }
                }
                else
                {
                    sb = new Ieu("$");
                    if (a.Length > 0 && a[0] != '.')
                    {
                        sb.Gc(".");
                    }
                }
                sb.Gc(a);
                a = sb.ToString();
            }
            string result = a;
            return result;
        }



        /// <summary>
        /// Handles only the first "[x]" in each call and recurses for the rest. The text before and
        /// after it is split out through Iex.O. The prefix is passed to json.D before json.s() is
        /// read, and s's result bounds the loop. For each i, prefix[i] plus the suffix is counted
        /// again, so "$.items[x].id" with a bound of 3 sums the counts for $.items[0].id,
        /// $.items[1].id and $.items[2].id. A path without [x] counts 1 when json.v accepts it and
        /// 0 otherwise.
        /// </summary>
        private static int CountMatches(Iq json, string path)
        {
            int result;
            if (path.Contains("[x]"))
            {
                int num = 0;
                int length = path.Length;
                int num2 = path.IndexOf("[x]");
                string str = Iex.O(path, 0, num2);
                string str2 = Iex.O(path, num2 + "[x]".Length, length);
                json.D(str);
                int num3 = json.s();
                for (int i = 0; i < num3; i++)
                {
                    Ieu sb = new Ieu();
                    sb.Gc(str);
                    sb.Gc("[");
                    sb.Gc(i);
                    sb.Gc("]");
                    sb.Gc(str2);
                    int num4 = CountMatches(json, sb.ToString());
                    num += num4;
                }
                result = num;
            }
            else
            {
                if (json.v(path))
                {
                    result = 1;
                }
                else
                {
                    result = 0;
                }
            }
            return result;
        }
    }
}
