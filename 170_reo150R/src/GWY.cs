/*
 * Shared static helpers for the statement parsers and for filtering results. The token helpers
 * move through a zG stream, skipping tokens of kind zx.y, and return the next significant token or
 * its text. The filter helpers walk an ao expression tree, comparing single terms (aU) and
 * combining them through and/or nodes (ax). These serve lists of names and of Wht items, with @n
 * parameters resolved through GFD. Further helpers translate LIKE patterns into case-insensitive
 * regular expressions and split qualified names into schema and table parts.
 */
using System;
using System.Text.RegularExpressions;

namespace reo150R
{
    internal sealed class GWY
    {
        /// <summary>
        /// Advances with Z and returns the first token that is either not of kind zx.y while
        /// tokens.P() is false, or a zx.y token starting with "!". Returns zW.U once the stream is
        /// exhausted.
        /// </summary>
        public static zW gt(zG tokens)
        {
            while (!tokens.cn())
            {
                zW token = tokens.Z();

                if (IF(token))
                {
                    return token;
                }
                if (token.t != zx.y && !tokens.P())
                {
                    return token;
                }
            }
            return zW.U;
        }

        public static void gz(zG tokens)
        {
            // Drains every remaining token unless the current token is zW.U.
            if (tokens.b() != zW.U)
            {
                while (!tokens.cn())
                {
                    gt(tokens);
                }
            }
        }

        public static string IB(zG tokens)
        {
            zW token = gt(tokens);
            // Yields "" only when gt produces null; otherwise it yields the token text.
            string result = (token == null) ? "" : token.bky;
            return result;
        }

        /// <summary>
        /// Skips zx.y tokens but does not consume the first other token, which stays in place for
        /// cL to peek at.
        /// </summary>
        public static void Ih(zG tokens)
        {
            while (!tokens.cn())
            {
                zW token = tokens.cL();
                if (token.t == zx.y)
                {
                    tokens.Z();
                }
                else
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Consumes up to and including the next token not of kind zx.y and returns its text, or
        /// null at the end. Unlike gt, it ignores P() and "!" tokens.
        /// </summary>
        public static string S(zG tokens, bool flag)
        {
            string result;
            while (!tokens.cn())
            {
                zW token = tokens.Z();
                if (token.t != zx.y)
                {
                    result = token.bky;
                    return result;
                }
            }
            result = null;
            return result;
        }

        /// <summary>
        /// Translates an SQL LIKE pattern into an anchored regular expression: "%" becomes ".*",
        /// "_" becomes "." and a backslash makes the next character literal. Example: the pattern
        /// a\_% becomes ^a_.*$.
        /// </summary>
        public static bool O(string pattern, string target)
        {
            WIt stringBuffer = new WIt();

            // Convert the pattern to Regex pattern matching.
            stringBuffer.MX("^");
            bool escaped = false;
            char escapeChar = '\\';
            string escapeCharsToHide = "-$^[]()?.*+{}|\\";
            int i = 0;
            while (i < pattern.Length)
            {
                char ch = pattern[i];
                bool wasEscaped = escaped;
                // The backslash itself is never written. A trailing lone backslash is dropped, and
                // a doubled backslash yields one literal backslash.
                if (!escaped && ch == escapeChar)
                {
                    escaped = true;
                }
                else
                {
                    escaped = false;
                }

                if (!escaped)
                {
                    if (!wasEscaped && ch == '%')
                    {
                        stringBuffer.MX(".*");
                    }
                    else if (!wasEscaped && ch == '_')
                    {
                        stringBuffer.MX(".");
                    }
                    else
                    {
                        // Characters that have meaning in a regular expression are prefixed with a
                        // backslash so they match literally.
                        if (escapeCharsToHide.IndexOf(ch) > -1)
                        {
                            stringBuffer.MX('\\');
                        }
                        stringBuffer.MX(ch);
                    }
                }
                i++;
            }
            stringBuffer.MX("$");

            // Now check if it matches.
            bool result;
            try
            {
                // Matching ignores case, and a pattern that fails to compile counts as no match.
                Regex regexp = new Regex(stringBuffer.ToString(), RegexOptions.IgnoreCase);
                result = (regexp.IsMatch(target));
            }
            catch (Exception)
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Appends to result every item the filter accepts, or every item when the filter is null.
        /// A Wot thrown while testing an item skips that item.
        /// </summary>
        public static void n(Wht[] items, string column, ao filter, WcG result)
        {
            if (items != null)
            {
                for (int i = 0; i < items.Length; i++)
                {
                    if (filter == null)
                    {
                        result.Add(items[i]);
                    }
                    else
                    {
                        try
                        {
                            Wht item = items[i];
                            // For an aU whose g.m() holds, the item's column value is tested as a
                            // plain name. Only "=" and LIKE apply on that path, while all other
                            // filters go through H.
                            if (filter is aU && ((aU)filter).g.m())
                            {
                                string value = item.Mu(column);
                                if (GWY.m(filter, value))
                                {
                                    result.Add(item);
                                }
                            }
                            else if (GWY.H(filter, item, column))
                            {
                                result.Add(item);
                            }
                        }
                        catch (Wot)
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Appends each name the filter accepts. A null filter accepts all of them, because y
        /// treats anything other than aU or ax as true.
        /// </summary>
        public static void i(string[] names, ao filter, WcG result)
        {
            if (names != null)
            {
                for (int i = 0; i < names.Length; i++)
                {
                    string text = names[i];
                    if (GWY.m(filter, text))
                    {
                        result.Add(text);
                    }
                }
            }
        }

        public static bool y(ao filter, string name, GFI parameters)
        {
            bool result;
            if (filter is aU)
            {
                aU expression = (aU)filter;
                string text = GWY.y(expression, parameters);
                if ("=".Equals(expression.E))
                {
                    result = (Wcz.q(name, text));
                }
                else if ("LIKE".Equals(expression.E.ToUpper()))
                {
                    result = (GWY.O(text, name));
                }
                else
                {
                    result = false;
                }
            }
            else if (filter is ax)
            {
                ax expressions = (ax)filter;
                if (expressions.e == @as.M)
                {
                    result = (GWY.y(expressions.R, name, parameters) && GWY.y(expressions.t, name, parameters));
                }
                else if (expressions.e == @as.K)
                {
                    result = (GWY.y(expressions.R, name, parameters) || GWY.y(expressions.t, name, parameters));
                }
                else
                {
                    result = false;
                }
            }
            else
            {
                result = true;
            }
            return result;
        }

        public static bool m(ao filter, string name)
        {
            bool result = GWY.y(filter, name, null);
            return result;
        }

        public static bool H(ao filter, Wht item, string column)
        {
            bool result = GWY.H(filter, item, column, null);
            return result;
        }

        /// <summary>
        /// For a term, the compared value comes from the column named in expression.g.bky when set,
        /// else from the column argument. A Wot during that lookup leaves the value as "". Unlike
        /// y, this method also supports "!=" and "&lt;&gt;".
        /// </summary>
        public static bool H(ao filter, Wht item, string column, GFI parameters)
        {
            bool result;
            if (filter is aU)
            {
                aU expression = (aU)filter;
                string text = "";
                try
                {
                    if (expression.g.bky != null && expression.g.bky != "")
                    {
                        text = item.Mu(expression.g.bky);
                    }
                    else
                    {
                        text = item.Mu(column);
                    }
                }
                catch (Wot)
                {
                }
                string expected = GWY.y(expression, parameters);
                if ("=".Equals(expression.E))
                {
                    result = (Wcz.q(text, expected));
                }
                else if ("!=".Equals(expression.E) || "<>".Equals(expression.E))
                {
                    result = (!Wcz.q(text, expected));
                }
                else if ("LIKE".Equals(expression.E.ToUpper()))
                {
                    result = (GWY.O(expected, text));
                }
                else
                {
                    result = false;
                }
            }
            else if (filter is ax)
            {
                ax expressions = (ax)filter;
                if (expressions.e == @as.M)
                {
                    result = (GWY.H(expressions.R, item, column, parameters) && GWY.H(expressions.t, item, column, parameters));
                }
                else if (expressions.e == @as.K)
                {
                    result = (GWY.H(expressions.R, item, column, parameters) || GWY.H(expressions.t, item, column, parameters));
                }
                else
                {
                    result = false;
                }
            }
            else
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Searches the tree for the value a term gives for column, checking the left side R before
        /// t. The operator and the and/or connective are ignored. Returns null when no term names
        /// the column.
        /// </summary>
        public static string A(ao filter, string column, GFI parameters)
        {
            string result;
            if (filter != null && column != null)
            {
                if (filter is aU)
                {
                    aU expression = (aU)filter;
                    if (Wcz.q(column, expression.g.bky))
                    {
                        result = GWY.y(expression, parameters);
                        return result;
                    }
                }
                else if (filter is ax)
                {
                    ax expressions = (ax)filter;
                    string text = GWY.A(expressions.R, column, parameters);
                    if (text != null)
                    {
                        result = text;
                        return result;
                    }
                    text = GWY.A(expressions.t, column, parameters);
                    if (text != null)
                    {
                        result = text;
                        return result;
                    }
                }
            }
            result = null;
            return result;
        }

        public static string y(aU expression, object parameters)
        {
            // Starts from the term's value token text, or "" when it is missing. Without a GFD the
            // text is returned unchanged.
            string text = (expression != null && expression.bkr != null) ? expression.bkr.bky : "";
            if (parameters != null && parameters is GFD)
            {
                GFD field = (GFD)parameters;
                if (text.StartsWith("@"))
                {
                    try
                    {
                        // "@2" is looked up as field.d(1), so positions are 1-based. A null
                        // parameter yields null, and text after "@" that is not a number leaves
                        // the original text.
                        int position = int.Parse(Wcz.w(text, 1));
                        object obj = field.d(position - 1);
                        text = ((obj == null) ? null : obj.ToString());
                    }
                    catch (Exception) { }
                }
            }
            return text;
        }

        /// <summary>
        /// Splits at the last dot: "a.b.c" gives ["a.b", "c"], and a name without a dot gives a
        /// single element.
        /// </summary>
        public static string[] Is(string name)
        {
            int dot = name.LastIndexOf(".");
            string[] result;
            if (dot > -1)
            {
                string[] parts = new string[2];
                parts[0] = Wcz.N(name, 0, dot);
                parts[1] = Wcz.N(name, dot + 1, name.Length);
                result = parts;
            }
            else
            {
                string[] parts = new string[1];
                parts[0] = name;
                result = parts;
            }
            return result;
        }

        /// <summary>
        /// Returns [schema, table], or two nulls for a null or empty name. "db.t" gives ["db", "t"]
        /// when db is in schemas, and [defaultSchema, "db.t"] otherwise. Three parts give ["a",
        /// "b.c"], and one part or four or more give [null, name].
        /// </summary>
        public static string[] b(string name, string[] schemas, string defaultSchema)
        {
            string[] pair = new string[2];
            if (name != null && name.Length > 0)
            {
                string schema;
                string table;
                string[] parts = name.Split(new char[]
                {
                    '.'
                });
                if (parts.Length == 3)
                {
                    schema = parts[0];
                    table = parts[1] + "." + parts[2];
                }
                else if (parts.Length == 2)
                {
                    string informationSchema = "INFORMATION_SCHEMA";
                    if (GWY.ContainsIgnoreCase(schemas, parts[0]) || Wcz.q(informationSchema, parts[0]))
                    {
                        schema = parts[0];
                        table = parts[1];
                    }
                    else
                    {
                        schema = defaultSchema;
                        table = parts[0] + "." + parts[1];
                    }
                }
                else
                {
                    schema = null;
                    table = name;
                }
                pair[0] = schema;
                pair[1] = table;
            }
            string[] result = pair;
            return result;
        }

        private static bool ContainsIgnoreCase(string[] list, string value)
        {
            int i;
            // A null list finds nothing, and null entries are skipped.
            for (i = 0; list != null && i < list.Length; i++)
            {
                string text = list[i];
                if (text != null && Wcz.q(text, value))
                {
                    bool result = true;
                    return result;
                }
            }

            bool notFound = false;
            return notFound;
        }

        /// <summary>
        /// Marks zx.y tokens starting with "!", which gt returns instead of skipping.
        /// </summary>
        public static bool IF(zW token)
        {
            bool result = token.t == zx.y && token.bky.StartsWith("!");
            return result;
        }
    }
}
