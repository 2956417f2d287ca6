/*
 * Evaluates path expressions against a JsonResponseReader and returns the matched values as text.
 * CreateFromString configures a new reader and gives it the input string, while Wrap takes a
 * reader the caller has already built; both pass the reader to the private constructor. Evaluate
 * parses the path into a PathExpression. EvaluatePath then walks its segments, and at each "*" it
 * recurses once per element and keeps the non-empty results. RenderValue serializes whatever sits
 * at the final path, recursing through nested values. PathExpression builds and extends paths and
 * caches normalized forms per thread, and PathSegment pairs a name with a type code.
 */
using System;
using System.Collections;

namespace DataProvider
{
    internal class JsonPathEvaluator
    {
        /// <summary>
        /// The single reader that every evaluation on this instance runs against. EvaluatePath and
        /// RenderValue call l() on it with a path before each read, so every call on this evaluator
        /// shares the reader's state.
        /// </summary>
        private JsonResponseReader data;

        /// <summary>
        /// The reader is built with a null handler, then p(true) and three option strings are
        /// applied. Only after that is P(s) called with the input, and the reader is wrapped.
        /// </summary>
        public static JsonPathEvaluator CreateFromString(string s)
        {
            JsonResponseReader data = new JsonResponseReader((ParserHandlerBase)null);
            data.p(true);
            data.C("CacheContent=False");
            data.C("FireEventsOnBrackets=True");
            data.C("StringProcessingOptions=1");

            data.P(s);

            JsonPathEvaluator eval = new JsonPathEvaluator(data);
            return eval;
        }

        /// <summary>
        /// No option calls are made here, so the reader is used exactly as the caller configured
        /// it.
        /// </summary>
        public static JsonPathEvaluator Wrap(JsonResponseReader wrapper)
        {
            JsonPathEvaluator eval = new JsonPathEvaluator(wrapper);
            return eval;
        }

        private JsonPathEvaluator(JsonResponseReader convertData)
        {
            data = convertData;
        }

        /// <summary>
        /// The result is null when g() is false for the final path. When the path contains a
        /// wildcard, the result is the joined text from EvaluatePath.
        /// </summary>
        public string Evaluate(string xpath)
        {
            JsonPathEvaluator.PathExpression xpath_q = JsonPathEvaluator.PathExpression.ParsePath(xpath);
            String res = EvaluatePath(data, xpath_q);

            return res;
        }

        /// <summary>
        /// Walks the tokenized segments from the expression's depth onward, extending the path by
        /// one key per segment. At a "*" it stops walking and recurses once per element, and each
        /// recursive call resumes one segment later. Trace for segments [a, *, b]: i=0 gives "$.a"
        /// at depth 1. At i=1 the "*" is hit, and with a count of 2 the recursive calls start at
        /// depth 2 from "$.a.[0]" and "$.a.[1]", each then appending ".b". A path with no segments
        /// skips the loop.
        /// </summary>
        private static string EvaluatePath(JsonResponseReader data, JsonPathEvaluator.PathExpression xpath)
        {
            if (xpath.SegmentCount() > 0)
            {
                for (int i = xpath.GetDepth(); i < xpath.SegmentCount(); i++)
                {
                    string curr_key = xpath.GetSegment(i);

                    // The wildcard test is exact, so a segment such as "a*" is treated as a
                    // literal key.
                    if (curr_key.Equals("*"))
                    {
                        // l() is called with the path built so far, and then P() and r() are read.
                        // P() bounds the loops below and r() selects the branch.
                        data.l(xpath.GetPath());

                        int length = data.P();
                        int curr_type = data.r();

                        // Code 1: the code recurses once per index j. Results that vO flags are
                        // dropped, and "," is passed to NM before each kept result once I() is
                        // above zero.
                        if (curr_type == 1)
                        {
                            SqlBuilder results = new SqlBuilder();
                            for (int j = 0; j < length; j++)
                            {
                                // Each recursive call gets a new expression one depth deeper that
                                // shares the same segment array, so the walk continues after the
                                // "*".
                                string curr_result = EvaluatePath(data, JsonPathEvaluator.PathExpression.IndexPath(xpath, j));
                                if (!StringUtil.vO(curr_result))
                                {
                                    if (results.I() > 0)
                                    {
                                        results.NM(",").NM(curr_result);
                                    }
                                    else
                                    {
                                        results.NM(curr_result);
                                    }
                                }
                            }

                            return results.ToString();
                        }
                        else if (curr_type == 0)
                        {
                            // Code 0: all keys are read with v(j) in one pass, before any
                            // recursive call runs. Each key is then recursed on in that order,
                            // using the same drop-and-comma rule as the index branch.
                            ResultList<string> keys = new ResultList<string>();
                            for (int j = 0; j < length; j++)
                            {
                                keys.Add(data.v(j));
                            }

                            SqlBuilder results = new SqlBuilder();
                            IEnumerator en = keys.GetEnumerator();
                            while (en.MoveNext())
                            {
                                string curr_obj_key = (string)en.Current;
                                string curr_result = EvaluatePath(data, JsonPathEvaluator.PathExpression.ChildPath(xpath, curr_obj_key));
                                if (!StringUtil.vO(curr_result))
                                {
                                    if (results.I() > 0)
                                    {
                                        results.NM(",").NM(curr_result);
                                    }
                                    else
                                    {
                                        results.NM(curr_result);
                                    }
                                }
                            }

                            return results.ToString();
                        }
                        else
                        {
                            // Any other code under a wildcard gives null for this branch.
                            return null;
                        }
                    }

                    // A non-wildcard segment is appended in dot form, and the depth goes up by
                    // one. This keeps GetDepth equal to i for any later recursion.
                    xpath = JsonPathEvaluator.PathExpression.ChildPath(xpath, curr_key);
                }
            }

            // Reached when the loop finishes without a wildcard, or when there were no segments at
            // all.
            return RenderValue(data, xpath.GetPath());
        }

        /// <summary>
        /// Serializes the value at xpath recursively. Code 0 gives a brace form with quoted keys,
        /// code 1 a bracket form, code 2 a string escaped with UE, and any other code gives o()
        /// unchanged. Returns null when g() is false for the path.
        /// </summary>
        private static string RenderValue(JsonResponseReader data, string xpath)
        {
            if (!data.g(xpath))
            {
                return null;
            }

            data.l(xpath);
            int type = data.r();

            switch (type)
            {
                case 0:
                    // All names and codes are read with v(i) and o(i) into PathSegment pairs
                    // before any of the recursive RenderValue calls below run.
                    int length = data.P();
                    JsonPathEvaluator.PathSegment[] values = new JsonPathEvaluator.PathSegment[length];
                    for (int i = 0; i < length; i++)
                    {
                        values[i] = new JsonPathEvaluator.PathSegment(data.v(i), data.o(i));
                    }
                    SqlBuilder buf = new SqlBuilder();
                    buf.NM("{");
                    for (int i = 0; i < values.Length; i++)
                    {
                        if (i > 0)
                        {
                            buf.NM(",");
                        }

                        JsonPathEvaluator.PathSegment value = values[i];

                        // Child paths use the quoted bracket form: "$.x" with key k becomes
                        // "$.x['k']". This differs from the dot form built by PathExpression.
                        string curr_xpath = xpath + "['" + value.GetName() + "']";

                        // Keys pass through UE with true, the same call used for code 2 values.
                        string k = StringUtil.UE(value.GetName(), true);

                        string v = RenderValue(data, curr_xpath);

                        buf.NM("\"").NM(k).NM("\"").NM(":");

                        // The quoting choice uses the code stored in the PathSegment, which was
                        // captured before this key was rendered.
                        if (value.GetIndex() == 2)
                        {
                            buf.NM("\"").NM(v).NM("\"");
                        }
                        else
                        {
                            buf.NM(v);
                        }
                    }
                    buf.NM("}");

                    return buf.ToString();
                case 1:
                    SqlBuilder items = new SqlBuilder();
                    items.NM("[");
                    int count = data.P();
                    for (int i = 0; i < count; i++)
                    {
                        if (i > 0)
                        {
                            items.NM(",");
                        }

                        // Items use the plain index form, so item 2 of "$.x" is "$.x[2]".
                        string item_xpath = xpath + "[" + i + "]";
                        string item = RenderValue(data, item_xpath);
                        // Unlike the key branch, each item's code is read after its recursive
                        // render, by calling l() and r() again on the item path.
                        data.l(item_xpath);
                        if (data.r() == 2)
                        {
                            items.NM("\"").NM(item).NM("\"");
                        }
                        else
                        {
                            items.NM(item);
                        }
                    }
                    items.NM("]");

                    return items.ToString();
                // Type 2 values are escaped but returned without quotes; the quotes are added only
                // by the object and array branches.
                case 2:
                    return StringUtil.UE(data.o(), true);
                default:
                    // Codes other than 0, 1 and 2 return o() without UE and without quotes.
                    return data.o();
            }
        }

        /// <summary>
        /// Holds an immutable path: the text built so far, the segment array, and the index of the
        /// next segment. ChildPath and IndexPath return new instances rather than changing this
        /// one.
        /// </summary>
        public sealed class PathExpression
        {
            /// <summary>
            /// The path text built so far. For tokenized paths it starts at "$".
            /// </summary>
            private readonly string c;
            /// <summary>
            /// Segments from the normalized path, or null for the simple "$" form. Every derived
            /// expression shares the same array.
            /// </summary>
            private readonly string[] anr;
            /// <summary>
            /// Index of the next segment to process. It is -1 for the untokenized form, where
            /// SegmentCount is 0 and the loop never reads it.
            /// </summary>
            private readonly int ans;

            /// <summary>
            /// Text that starts with "$" and contains no "*" is kept whole, with no segments. Any
            /// other text is normalized, lowercased and cached per thread under its original text.
            /// The segments from ti are then paired with a root path of "$" at depth 0.
            /// </summary>
            public static JsonPathEvaluator.PathExpression ParsePath(string s)
            {
                if (!s.Contains("*") && s.StartsWith("$"))
                {
                    return new JsonPathEvaluator.PathExpression(s, null, -1);
                }
                else
                {
                    // Each thread creates its own cache the first time it needs one, so threads
                    // never share a cache. The shown code only adds entries and never removes
                    // them.
                    ConnectionProperties<String, String> p = pathCache.IsValueCreated ? pathCache.Value : null;
                    if (p == null)
                    {
                        p = new ConnectionProperties<String, String>();
                        pathCache.Value = p;
                    }
                    string tr = p.j(s);
                    if (tr == null)
                    {
                        // Because of ToLower, the segments that EvaluatePath compares and appends
                        // are lowercase.
                        tr = Normalize(s).ToLower();
                        p.I(s, tr);
                    }
                    string[] segments = StringUtil.ti(tr, true, "/");
                    return new JsonPathEvaluator.PathExpression("$", segments, 0);
                }
            }

            public static JsonPathEvaluator.PathExpression ChildPath(JsonPathEvaluator.PathExpression xpath, string curr_key)
            {
                string path = "{0}.{1}";
                string new_xpath = StringUtil.rb(path, xpath.c, curr_key);
                // The depth goes up by one, and the same segment array reference is passed on.
                return new JsonPathEvaluator.PathExpression(new_xpath, xpath.anr, xpath.ans + 1);
            }

            public static JsonPathEvaluator.PathExpression IndexPath(JsonPathEvaluator.PathExpression xpath, int index)
            {
                // The template puts a dot before the bracketed index. This differs from the "[i]"
                // form that RenderValue builds.
                string path = "{0}.[{1}]";
                string new_xpath = StringUtil.rb(path, xpath.c, index.ToString());
                return new JsonPathEvaluator.PathExpression(new_xpath, xpath.anr, xpath.ans + 1);
            }

            private PathExpression(string new_xpath, string[] tokenized, int idx)
            {
                c = new_xpath;
                anr = tokenized;
                ans = idx;
            }

            public string GetPath()
            {
                return c;
            }

            public int SegmentCount()
            {
                return (anr == null) ? 0 : anr.Length;
            }

            public int GetDepth()
            {
                return ans;
            }

            public string GetSegment(int index)
            {
                return anr[index];
            }

            private static string Normalize(string xpath)
            {
                string alt = xpath;
                if (alt.StartsWith("$"))
                {
                    alt = StringSlicer.j(xpath, 1);
                }
                else if (alt.StartsWith("x."))
                {
                    alt = StringSlicer.j(xpath, 1);
                }
                else if (alt.StartsWith("/json"))
                {
                    alt = StringSlicer.j(xpath, 5);
                }

                if (alt.StartsWith("/"))
                {
                    alt = StringSlicer.j(alt, 1);
                }

                SqlBuilder s = new SqlBuilder("/");
                bool inBracket = false;
                SqlBuilder buffer = new SqlBuilder();
                char type = '/';
                for (int i = 0; i < alt.Length; i++)
                {
                    if (alt[i] == '.')
                    {
                        if (inBracket)
                        {
                            buffer.NM(".");
                        }
                        else
                        {
                            if (s.A(s.I() - 1) != '/')
                            {
                                s.NM("/");
                            }
                        }
                    }
                    else if (alt[i] == '[')
                    {
                        inBracket = true;
                    }
                    else if (alt[i] == ']')
                    {
                        // At "]" the buffer content goes into s bare when the character before "]"
                        // was a quote. It keeps its brackets when xR accepts it, when it starts
                        // with last() or @, or when it is "*". In every other case it goes in
                        // bare. W(0) then readies the buffer for the next bracket.
                        inBracket = false;
                        string tmpRes = buffer.ToString();
                        if (type == '\'')
                        {
                            s.NM(tmpRes);
                        }
                        else if (StringUtil.xR(tmpRes) || tmpRes.StartsWith("last()") || tmpRes.StartsWith("@") || tmpRes.Equals("*"))
                        {
                            s.NM("[").NM(buffer).NM("]");
                        }
                        else
                        {
                            s.NM(tmpRes);
                        }
                        buffer.W(0);
                    }
                    else if (inBracket)
                    {
                        if (alt[i] != '\'')
                        {
                            buffer.NM(alt[i]);
                        }
                    }
                    else
                    {
                        s.NM(alt[i]);
                    }
                    // type holds the previous character, which is how the "]" branch knows whether
                    // a quote closed the bracket.
                    type = alt[i];
                }

                if (s.ToString().Equals("/"))
                {
                    s.W(0);
                    s.NM("/*");
                }

                string t = s.ToString();
                return t;
            }

            /// <summary>
            /// Per-thread map from the original path text to its normalized lowercase text.
            /// ParsePath reads and fills it.
            /// </summary>
            private static System.Threading.ThreadLocal<ConnectionProperties<String, String>> pathCache = new System.Threading.ThreadLocal<ConnectionProperties<string, string>>();
        }

        /// <summary>
        /// Pairs a key name with the type code read for it. GetIndex returns that code, not a
        /// position.
        /// </summary>
        public sealed class PathSegment
        {
            private string name;
            private int type;

            public PathSegment(string name, int what_type_is_it)
            {
                this.name = name;
                type = what_type_is_it;
            }

            public string GetName()
            {
                return this.name;
            }

            public int GetIndex()
            {
                return type;
            }
        }
    }
}
