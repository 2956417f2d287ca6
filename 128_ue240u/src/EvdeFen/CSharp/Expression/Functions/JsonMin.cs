/*
 * Returns the smallest number found in JSON data for a JSON_MIN query call. When the first
 * argument is already a token, Value walks it along the path given as the second argument,
 * expanding each "[x]" into every index and keeping the lowest parsed number; errors on that route
 * are logged and give null. Otherwise the arguments go as text to JsonSum.Parse, which selects the
 * string values. Each non-empty value is then converted and compared, and a value that cannot be
 * converted raises a function error.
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
    class JsonMin : RSqlFunction
    {
        public JsonMin() : base("JSON_MIN", 8, 1, 2) { }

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

            if (lExp != null) {
                // Any failure while walking the token is written to the log and the call yields
                // null, so no error reaches the query. Without a path argument the path is null.
                try {
                    lString = lParameters.Length > 1 ? lParameters[1] : null;
                    lString = JsonPath.Prefix(lString);
                    lValue = Get(lExp, lString);
                } catch (Exception e) {
                    Logger lLogger = context.GetLogger();
                    if (lLogger != null) {
                        LogFormatter lformatter = lLogger.GetFormatter();
                        if (lformatter != null)
                            lformatter.Format(3, LogCategory.Default, "{0}: {1}", new object[] { "JSON_MIN", ExceptionUtil.GetMessage(e) });
                    }
                    lValue = null;
                }
            } else
            {
                ObjectList lParameterList = JsonSum.Parse(lParameters);

                object lNull = null;
                // lNull holds the running minimum and stays null until the first non-empty value,
                // so input with no usable values returns null. Example: values "4", "", "1" and
                // "9" give 1.
                foreach (object lt in lParameterList)
                {
                    string lVal = (string)lt;
                    if (!StringUtil.IsNullOrEmpty(lVal))
                    {
                        try
                        {
                            double lDouble = ValueConverter.ToDouble(lVal, 0.0);
                            if (lNull == null) lNull = lDouble;
                            else
                                if (lDouble < (double)lNull)
                                    lNull = lDouble;
                        }
                        catch (Exception)
                        {
                            throw ActionManager.CreateException("Function", ActionManager.Format("The value {0} is not a numeric.", lVal));
                        }
                    }
                }
                lValue = lNull;
            }
            return lValue;
        }

        /// <summary>
        /// computes the min numeric value of add json node and child nodes
        /// </summary>
        /// <param name="node">json node</param>
        static double Get(JToken node, string path)
        {
            object lResult = Value(node, path);
            // Value reports null when no element had a value, and Get turns that into 0.0, so the
            // token route returns 0.0 rather than null for an absent path.
            if (lResult == null)
                return 0.0;
            return (double)lResult;
        }

        static object Value(JToken node, string path)
        {
            // Only the first "[x]" is expanded per call; a later "[x]" stays in the suffix and is
            // expanded by the recursive call. Example: "a[x].b" over three elements visits
            // "a[0].b", "a[1].b" and "a[2].b".
            if (path.Contains("[x]"))
            {
                object lMin = null;
                int lLength = path.Length;
                int lIndex = path.IndexOf("[x]");
                string lPrefix = path.Substring(0, lIndex);
                string lSuffix = JavaStrings.Substring(path, lIndex + "[x]".Length, lLength);
                node.SelectPath(lPrefix);
                // The count taken after SelectPath(lPrefix) bounds the indexes that are tried.
                int lCount = node.Count();
                for (int i = 0; i < lCount; i++)
                {
                    StringBuilder builder = new StringBuilder();
                    builder.Append(lPrefix).Append("[").Append(i).Append("]").Append(lSuffix);
                    object lChild = Value(node, builder.ToString());
                    // Elements without a value return null and are skipped, so a missing element
                    // can never become the minimum.
                    if (lChild != null)
                    {
                        if (lMin == null) lMin = lChild;
                        else
                            if ((double)lChild < (double)lMin) lMin = lChild;
                    }
                }
                return lMin;
            } else
            {
                if (node.HasPath(path))
                {
                    node.SelectPath(path);
                    string lText = node.GetValue();
                    // Blank text yields null, not zero, so an empty leaf does not pull the minimum
                    // down to 0.
                    if (StringUtil.HasValue(lText))
                        return StringUtil.ParseDouble(node.GetValue(), 0.0);
                }
                return null;
            }
        }
    }
}
