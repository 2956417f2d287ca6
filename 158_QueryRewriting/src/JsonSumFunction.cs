/*
 * Implements JSON_SUM and hosts ResolveJsonValues, the shared helper that the JSON aggregate
 * functions call to turn a document and a path into a list of string values. The helper splits the
 * path around an optional bracketed array selector and reads that selector as all elements, one
 * index or a range. It collects the text of the matching JsonOptions nodes, using null where a
 * node is absent or has type 5. JSON_SUM then adds the non-null values, parsed with StringUtil.nF.
 */
namespace QueryRewriting
{
    using System;

    /// <summary>Expression JSON_SUM implementation.</summary>
    internal class JsonSumFunction : ScalarFunctionBase
    {
        public JsonSumFunction()
            : base("JSON_SUM", 8, 2, 2)
        {
        }

        public override object Invoke(EvaluationContext ctx, object[] args)
        {
            if (!this.AllArgumentsValid(args, true))
            {
                return null;
            }

            StringList2 allValues = JsonSumFunction.ResolveJsonValues(args, this.GetName());

            // sumValue stays null until a non-null entry is read, so a path with only null entries
            // gives null rather than 0.
            object sumValue = null;
            double value = 0.0;

            foreach (object item in allValues)
            {
                if (item != null)
                {
                    string val = (string)item;

                    try
                    {
                        value += StringUtil.nF(val, 0.0);
                    }
                    catch (Exception )
                    {
                        // An exception from nF is rethrown as a function error naming the value.
                        throw FunctionErrors.CreateException("Function", "Function '{0}': The value {1} is not a numeric.", this.GetName(), val);
                    }

                    sumValue = value;
                }
            }

            return sumValue;
        }

        /// <summary>
        /// Returns one entry per selected node, each a string or null. No arguments or a null
        /// document give an empty list, and a missing second argument leaves the path empty.
        /// </summary>
        public static StringList2 ResolveJsonValues(object[] args, string functionName)
        {
            if (args.Length == 0 || args[0] == null)
            {
                return new StringList2();
            }

            try
            {
                JsonOptions json;
                // A JsonOptions argument is used as is. Any other value is wrapped in a new
                // JsonOptions, which gets N(true), the three setting strings through iY, and
                // finally its ToString() text through i.
                if (args[0] is JsonOptions)
                {
                    json = (JsonOptions)args[0];
                }
                else
                {
                    json = new JsonOptions(null);
                    json.N(true);
                    json.iY("CacheContent=False");
                    json.iY("FireEventsOnBrackets=True");
                    json.iY("StringProcessingOptions=1");
                    json.i(args[0].ToString());
                }

                string path = "";

                if (args.Length >= 2)
                {
                    path = ValueConverter.pn(args[1], "");
                }

                // A path beginning with "/" uses one-based array indexes; any other path, such as
                // "$.a[0]" or "a[0]", is zero-based.
                bool zeroBased = false;

                if (!path.StartsWith("/"))
                {
                    zeroBased = true;
                }

                // This "$" test runs after the zero-based decision, so paths starting with "$"
                // stay zero-based.
                if (path.StartsWith("$"))
                {
                    path = StringSlice.h(path, 1);
                }

                TextBuilder firstPart = new TextBuilder();
                TextBuilder secondPart = new TextBuilder();
                string arrayOperation = "";

                firstPart.ZT("/json/");
                int beginArrayIndex = path.IndexOf("[");
                int endArrayIndex = path.IndexOf("]");

                // Only the first "[" and the first "]" are considered, and the path is an array
                // path only when both occur.
                bool isArray = beginArrayIndex != -1 && endArrayIndex != -1;

                if (isArray)
                {
                    // Both the text before "[" and the text after "]" get '.' replaced by '/', so
                    // dotted and slashed paths build the same parts.
                    string leading = StringSlice.s(path, 0, beginArrayIndex).Replace('.', '/');

                    firstPart.ZT(leading);

                    // ZT receives "/" after a non-empty leading part that lacks a trailing slash,
                    // and before a non-empty trailing part that lacks a leading one, so element
                    // paths join as firstPart + "[n]" + secondPart.
                    if (!(leading.EndsWith("/") || leading.Length <= 0))
                    {
                        firstPart.ZT("/");
                    }

                    string trailing = StringSlice.h(path, endArrayIndex + 1).Replace('.', '/');

                    if (!(trailing.StartsWith("/") || trailing.Length <= 0))
                    {
                        secondPart.ZT("/");
                    }

                    secondPart.ZT(trailing);

                    arrayOperation = StringSlice.s(path, beginArrayIndex + 1, endArrayIndex);
                }
                else
                {
                    string plainPath = path.Replace('.', '/');

                    if (plainPath.StartsWith("/"))
                    {
                        firstPart.ZT(StringSlice.h(plainPath, 1));
                    }
                    else
                    {
                        firstPart.ZT(plainPath);
                    }
                }

                bool anyArrayPath = false;

                bool singleArrayPath = false;

                int leftArrayIndexPath = -1;

                int rightArrayIndexPath = -1;

                try
                {
                    // The selector is read in priority order: a ".." range first, then the F test
                    // with "x", then a single index, while an empty selector takes every element.
                    if (arrayOperation.Length > 0)
                    {
                        int rangeIndex = arrayOperation.IndexOf("..");

                        if (rangeIndex > -1)
                        {
                            // In a range, a side for which nJ returns its -1 default stays -1. A
                            // right side of -1 leaves the range open-ended, so left 2 with right
                            // -1 takes every index from 2 on.
                            singleArrayPath = true;
                            string leftText = StringSlice.s(arrayOperation, 0, rangeIndex);

                            leftArrayIndexPath = StringUtil.nJ(leftText, -1);
                            string rightText = StringSlice.h(arrayOperation, rangeIndex + 2);

                            rightArrayIndexPath = StringUtil.nJ(rightText, -1);
                        }
                        else if (StringSlice.F(arrayOperation, "x"))
                        {
                            anyArrayPath = true;
                        }
                        else
                        {
                            // A single index that ends up as -1 matches nothing, because the
                            // computed indexes start at 0.
                            leftArrayIndexPath = StringUtil.nJ(arrayOperation, -1);
                        }
                    }
                    else
                    {
                        anyArrayPath = true;
                    }
                }
                catch (CodedException ex)
                {
                    throw FunctionErrors.CreateException("Function", "Function '{0}': Invalid path :{1}, {2}.", functionName, path, ErrorMessages.j(ex));
                }

                StringList2 allValues = new StringList2();

                if (isArray)
                {
                    // If the array node is missing or has type 5, nothing is collected and the
                    // empty list is returned at the end.
                    if (json.iK(firstPart.ToString()))
                    {
                        json.it(firstPart.ToString());
                        int nodeType = json.H();

                        if (nodeType != 5)
                        {
                            int count = json.G();

                            // G() on the array node bounds the loop, and each position i is tested
                            // against the selector through its zero- or one-based index.
                            for (int i = 0; i < count; i++)
                            {
                                int index = zeroBased ? i : (i + 1);

                                bool include = false;

                                if (anyArrayPath)
                                {
                                    include = true;
                                }
                                else if (singleArrayPath)
                                {
                                    // Ranges are inclusive. With bounds 1 and 2, zero-based mode
                                    // takes positions i = 1 and 2, while one-based mode takes i =
                                    // 0 and 1.
                                    if (index >= leftArrayIndexPath && (index <= rightArrayIndexPath || rightArrayIndexPath == -1))
                                    {
                                        include = true;
                                    }
                                }
                                else if (index == leftArrayIndexPath)
                                {
                                    include = true;
                                }

                                if (include)
                                {
                                    // Elements are addressed as position + 1, so a zero-based "[0]"
                                    // and a one-based "[1]" both address the same first element.
                                    string itemPath = firstPart.ToString() + "[" + (i + 1) + "]" + secondPart.ToString();

                                    // An element whose path is absent or whose node has type 5 is
                                    // still added, as null, so the entries line up with the
                                    // selected positions.
                                    string itemValue = null;

                                    if (json.iK(itemPath))
                                    {
                                        json.it(itemPath);
                                        int itemType = json.H();

                                        if (itemType != 5)
                                        {
                                            itemValue = json.Z();
                                        }
                                    }

                                    allValues.Add((object)itemValue);
                                }
                            }

                            return allValues;
                        }
                    }
                }
                else
                {
                    // Without a selector the located node decides the shape. Type 5 adds one null,
                    // type 1 adds one entry per child read by index through A and ie, and any
                    // other type adds the single Z() value.
                    bool exists = json.iK(firstPart.ToString());

                    if (exists)
                    {
                        json.it(firstPart.ToString());
                        int nodeType = json.H();

                        switch (nodeType)
                        {
                            default:
                                allValues.Add((object)json.Z());
                                break;
                            case 5:
                                allValues.Add((object)null);
                                break;
                            case 1:
                                int count = json.G();

                                for (int j = 0; j < count; j++)
                                {
                                    string itemValue = null;

                                    int itemType = json.A(j);

                                    if (itemType != 5)
                                    {
                                        itemValue = json.ie(j);
                                    }

                                    allValues.Add((object)itemValue);
                                }

                                break;
                        }
                    }
                    else
                    {
                        // A missing path adds a single null entry, which the aggregates then skip.
                        allValues.Add((object)null);
                    }
                }

                return allValues;
            }
            catch (Exception ex2)
            {
                // Any exception from the try block, including the invalid-path error above, is
                // rethrown through FunctionErrors.CreateException with the ErrorMessages.j text of
                // the caught exception.
                throw FunctionErrors.CreateException("Function", ErrorMessages.j(ex2));
            }
        }
    }
}
