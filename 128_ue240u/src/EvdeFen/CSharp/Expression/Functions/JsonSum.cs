/*
 * Adds up the numbers found in JSON data for a JSON_SUM query call. It also supplies Parse, which
 * JsonMax and JsonMin use as well, to turn a JSON text and a path into a list of string values. A
 * token given as the first argument is summed by Get along the path, where each "[x]" expands into
 * every index and an absent path counts as 0.0; failures there are logged and give null. Otherwise
 * Parse selects the values, Evaluate sums the non-null ones, and text that cannot be converted
 * raises a function error.
 */
using Evdefen.CSharp;
using Evdefen.CSharp.Converter;
using Evdefen.CSharp.Expression;
using System;
using System.Data;
using System.Linq;
using System.Text;

namespace Evdefen.CSharp.Expression.Functions
{
    class JsonSum : RSqlFunction
    {
        public JsonSum() : base("JSON_SUM", 8, 1, 2) { }

        public override object Evaluate(QueryContext context, object[] args) {
            JToken lExp = null;
            CheckNulls(args);

            string lString;
            string[] lParameters = new string[args.Length];
            // A token is recognised only in the first position; in that case lParameters[0] stays
            // null and only the path text at index 1 is used.
            for (int i = 0; i < args.Length; i++)
            {
                object lCur = args[i];
                if (i == 0 && lCur is JToken)
                    lExp = (JToken)lCur;
                else
                    lParameters[i] = ValueConverter.ToString(lCur, null);
            }

            object lValue;

            if (lExp != null)
            {
                // Any failure while walking the token is written to the log and the call yields
                // null instead of raising. Without a path argument the path is null.
                try
                {
                    lString = lParameters.Length > 1 ? lParameters[1] : null;
                    lString = JsonPath.Prefix(lString);
                    lValue = Get(lExp, lString);
                }
                catch (Exception e)
                {
                    Logger lLogger = context.GetLogger();
                    if (lLogger != null)
                    {
                        LogFormatter lformatter = lLogger.GetFormatter();
                        if (lformatter != null)
                            lformatter.Format(3, LogCategory.Default, "{0}: {1}", new object[] { "JSON_SUM", ExceptionUtil.GetMessage(e) });
                    }
                    lValue = null;
                }
            }
            else
            {
                ObjectList lParsed = Parse(lParameters);
                object lNull = null;
                double lTotal = 0.0;
                foreach (object lo in lParsed)
                {
                    // Null entries are skipped. lNull is set to the running total after each kept
                    // entry, so it stays null only when every entry is null. Example: "1", null
                    // and "2.5" give 3.5.
                    if (lo != null)
                    {
                        string lVar = (string)lo;
                        //Convert to be numeric 
                        try
                        {
                            double lDouble = StringUtil.ParseDouble(lVar, 0.0);
                            lTotal += lDouble;
                        }
                        catch (Exception)
                        {
                            throw ActionManager.CreateException("Function", ActionManager.Format("The value {0} is not a numeric.", lVar));
                        }
                        lNull = lTotal;
                    }
                }
                lValue = lNull;
            }
            return lValue;
        }

        /// <summary>
        /// Selects the values of the json array elements addressed by the given parameters
        /// </summary>
        public static ObjectList Parse(string[] pParameters) {
            try
            {
                // An empty JSON text gives an empty list, so the JSON_SUM, JSON_MAX and JSON_MIN
                // text routes all return null for it.
                if (StringUtil.IsNullOrEmpty(pParameters[0])) return new ObjectList();
                string path = "";
                // With no path argument the path is empty, so no brackets are found and every
                // element under "/json/" is included.
                if (pParameters.Length >= 2)
                    path = pParameters[1];
                bool attribute = false;
                // The attribute flag is set before "$" is stripped, so a path starting with "$"
                // counts as not starting with "/". The flag later chooses zero-based positions; a
                // path starting with "/" uses one-based positions.
                if (!path.StartsWith("/"))
                    attribute = true;
                //cater for the $ symbol 
                if (path.StartsWith("$")) {
                    path = path.Substring(1);
                }
                StringBuilder xPathBuilder = new StringBuilder();
                StringBuilder postArray = new StringBuilder();
                string arrayIndex = "";
                xPathBuilder.Append("/json/");
                int arrayStart = path.IndexOf("[");
                int arrayEnd = path.IndexOf("]");
                // Example: "items[1..3].price" gives the base "/json/items/", the tail "/price"
                // and the index text "1..3". Dots become slashes on both sides, and only the first
                // "[" and the first "]" are used.
                if (arrayStart != -1 && arrayEnd != -1)
                {
                    string preArray = path.Substring(0, arrayStart).Replace('.', '/');
                    xPathBuilder.Append(preArray);
                    if (!preArray.EndsWith("/") && preArray.Length > 0)
                        xPathBuilder.Append("/");
                    string postPath = (path.Substring(arrayEnd + 1)).Replace('.', '/');
                    if (!postPath.StartsWith("/") && postPath.Length > 0)
                        postArray.Append("/");
                    postArray.Append(postPath);
                    arrayIndex = JavaStrings.Substring(path, arrayStart + 1, arrayEnd);
                }

                bool includeAll = false;
                bool includeRange = false;
                int lower = -1;
                int upper = -1;
                try {
                    // In "a..b" both bounds are inclusive, and an empty or unparsable upper bound
                    // becomes -1, which leaves the range open. "x" in any case, or no brackets,
                    // selects all. Any other index text is a single index; if it cannot be parsed
                    // it becomes -1, which no position matches.
                    if (arrayIndex.Length > 0)
                    {
                        int indexOf = arrayIndex.IndexOf("..");
                        if (indexOf > -1)
                        {
                            includeRange = true;
                            string firstNum = arrayIndex.Substring(0, indexOf);
                            lower = StringUtil.ParseInt(firstNum, -1);
                            string secondNum = arrayIndex.Substring(indexOf + 2);
                            upper = StringUtil.ParseInt(secondNum, -1);
                        }
                        else
                        {
                            if (JavaStrings.EqualsIgnoreCase(arrayIndex, "x"))
                            {
                                includeAll = true;
                            }
                            else
                                lower = StringUtil.ParseInt(arrayIndex, -1);
                        }
                    }
                    else
                    {
                        includeAll = true;
                    }
                } catch (NumberFormatException e) {
                    throw ActionManager.CreateException("Function", ActionManager.Format("Invalid path :{0}, {1}.", 
                        new object[]{path, ExceptionUtil.GetMessage(e)}));
                }
                ObjectList result = new ObjectList();
                // The selector gets the JSON text and the attribute flag before the first query,
                // and that query on the base path only supplies the element count.
                Converter.Select selector = new Converter.Select(null, new object());
                selector.setEmptyNamespacePrefix(true);
                selector.SetJson(pParameters[0]);
                selector.setPath(attribute);
                JsonQueryResult arrayList = selector.Exp(xPathBuilder.ToString());
                if (arrayList != null)
                {
                    int len = arrayList.Count();
                    for (int i = 0; i < len; i++)
                    {
                        // Example: for a path not starting with "/", element 0 is compared as 0,
                        // so the range 1..3 keeps elements 1 to 3; with a leading "/", element 0
                        // is compared as 1.
                        int compare = attribute ? i : i + 1;
                        bool add = false;
                        if (includeRange)
                        {
                            if (compare >= lower)
                            {
                                if (compare <= upper || upper == -1)
                                {
                                    add = true;
                                }
                            }
                        }
                        else if (includeAll)
                        {
                            add = true;
                        }
                        else if (compare == lower)
                        {
                            add = true;
                        }
                        if (add)
                        {
                            string res = null;
                            StringBuilder builder = new StringBuilder();
                            // Each kept element is queried again as base + "[n]" + tail, e.g.
                            // "/json/items/[1]/price". A query that returns nothing adds null, so
                            // there is still one entry for each kept element.
                            builder.Append(xPathBuilder.ToString()).Append("[").Append(compare).Append("]").Append(postArray);
                            JsonQueryResult novaJsonNodeResult = selector.Exp(builder.ToString());
                            if (novaJsonNodeResult != null)
                                res = novaJsonNodeResult.Text();
                            result.Add(res);
                        }
                    }
                }
                return result;
            } catch (Exception e) {
                throw ActionManager.CreateException("Function", ExceptionUtil.GetMessage(e));
            }
        }

        /// <summary>
        /// computes the sum of add json node and child nodes
        /// </summary>
        /// <param name="node">json node</param>
        static double Get(JToken node, string path)
        {
            double sum = 0.0;
            // This is the same expansion as in the max and min versions, but every element is
            // added and a missing path adds 0.0. Example: "items[x].price" over prices 2, absent
            // and 3 sums to 5.
            if (path.Contains("[x]"))
            {
                int lLength = path.Length;
                int lIndex = path.IndexOf("[x]");
                string lPrefix = path.Substring(0, lIndex);
                string lSuffix = JavaStrings.Substring(path, lIndex + "[x]".Length, lLength);
                node.SelectPath(lPrefix);
                int lCount = node.Count();
                for (int i = 0; i < lCount; i++)
                {
                    StringBuilder builder = new StringBuilder();
                    builder.Append(lPrefix).Append("[").Append(i).Append("]").Append(lSuffix);
                    sum = sum + Get(node, builder.ToString());
                }
                return sum;
            }
            else
            {
                if (node.HasPath(path))
                {
                    node.SelectPath(path);
                    return StringUtil.ParseDouble(node.GetValue(), 0.0);
                }
                else
                {
                    return 0.0;
                }
            }
        }
    }
}
