/*
 * Parses the assignment list of a SET-style statement into three parallel arrays: scope, name and
 * value. Accepted forms are an optional OPTION word; an optional GLOBAL, SESSION or LOCAL keyword;
 * then name = value, @@scope.name = value, @var = value, CHARACTER SET cs, NAMES cs [COLLATE c],
 * TRANSACTION or ONE_SHOT. Assignments are separated by commas. The constructor skips the leading
 * token, and ParseAssignments collects each assignment into WcG lists. It then copies them into
 * arrays that the index accessors read. A list that yields no assignment is reported through GFY.w
 * as a syntax error.
 */
using System;

namespace reo150R
{
    internal sealed class GFz : Mz
    {
        /// <summary>
        /// Entry i of scopes, names and values describes the same assignment. A scope is null when
        /// none was given, "@" for a user variable, and otherwise an upper-cased keyword or @@
        /// prefix.
        /// </summary>
        private string[] scopes;
        private string[] names;
        private string[] values;
        /// <summary>
        /// Set only at the end of ParseAssignments from the collected name count; it bounds every
        /// index passed to the accessors.
        /// </summary>
        private int count;

        public GFz(zG tokens)
        {
            this.count = 0;

            // Advances past the first token that GWY.gt accepts. ParseAssignments then starts from
            // the text tokens.c() reports.
            GWY.IB(tokens);

            ParseAssignments(tokens);
            // Zero is reached, for example, when the stream is already exhausted and the parse
            // loop never runs.
            if (this.count <= 0)
            {
                GFY.w("sqlSyntaxException", "Syntax error.");
            }
        }

        private void ParseAssignments(zG tokens)
        {
            string text = tokens.c();
            // OPTION is optional and only consumed when present.
            if (Wcz.q(text, "OPTION"))
            {
                text = GWY.IB(tokens);
            }
            WcG scopeList = new WcG();
            WcG nameList = new WcG();
            WcG valueList = new WcG();
            // Each pass parses one assignment starting from text. A following comma starts the
            // next pass.
            while (!tokens.cn())
            {
                string scope = null;
                string name = null;
                string value = null;
                int index = 0;
                // Each keyword is tested once, in list order, against the current text. A match
                // consumes it and records its upper-cased form as the scope, which a later
                // @@scope.name can replace.
                while (index < GFz.ScopeKeywords.Length)
                {
                    if (Wcz.q(text, GFz.ScopeKeywords[index]))
                    {
                        text = GWY.IB(tokens);
                        scope = GFz.ScopeKeywords[index].ToUpper();
                    }
                    index++;
                }
                bool noOperator = false;
                // Example: "@@session.sql_mode" gives scope SESSION and name sql_mode. With more
                // than one dot only the part before the first dot becomes the name. Without a dot,
                // the keyword scope, or null, is kept.
                if (text.StartsWith("@@") && text.Length > 2)
                {
                    text = Wcz.w(text, 2);
                    if (text.Contains("."))
                    {
                        string[] parts = Wcz.S(text, ".");
                        if (parts.Length == 2)
                        {
                            scope = parts[0].ToUpper();
                            name = parts[1];
                        }
                        else
                        {
                            name = parts[0];
                        }
                    }
                    else
                    {
                        name = text;
                    }
                }
                else if (text.StartsWith("@") && text.Length > 1)
                {
                    scope = "@";
                    name = Wcz.w(text, 1);
                }
                else if (Wcz.q(text, "CHARACTER"))
                {
                    text = GWY.IB(tokens);
                    if (Wcz.q(text, "SET"))
                    {
                        noOperator = true;
                        name = "CHARACTER SET";
                        value = GWY.S(tokens, true);
                    }
                }
                else if (Wcz.q(text, "NAMES"))
                {
                    noOperator = true;
                    name = "NAMES";
                    string charset = GWY.S(tokens, true);
                    GWY.Ih(tokens);
                    if (!tokens.cn() && Wcz.q(tokens.cL().bky, "COLLATE"))
                    {
                        tokens.Z();
                        string collation = GWY.S(tokens, true);
                        value = charset + "." + collation;
                    }
                    else
                    {
                        value = charset;
                    }
                }
                else if (Wcz.q(text, "TRANSACTION"))
                {
                    noOperator = true;
                    name = "TRANSACTION";
                    value = "";
                }
                else if (Wcz.q(text, "ONE_SHOT"))
                {
                    noOperator = true;
                }
                else
                {
                    name = text;
                }
                // Every form not flagged above must be followed by an "=" token and then a value
                // token; op is null when the tokens run out.
                if (!noOperator)
                {
                    string op = GWY.S(tokens, true);
                    if (op == null)
                    {
                        GFY.w("sqlSyntaxException", "Syntax error.");
                    }
                    if (!op.Equals("="))
                    {
                        GFY.w("sqlSyntaxException", "Syntax error.");
                    }
                    value = GWY.S(tokens, true);
                }
                // Reached, for example, by ONE_SHOT, which sets neither name nor value.
                if (name == null || value == null)
                {
                    GFY.w("sqlSyntaxException", "Syntax error.");
                }
                scopeList.Add(scope);
                nameList.Add(name);
                valueList.Add(value);
                // The list ends at the end of the stream or at the first significant token that is
                // not a comma; anything after it is left unread.
                if (tokens.cn())
                {
                    break;
                }
                GWY.Ih(tokens);
                if (!tokens.cL().bky.Equals(","))
                {
                    break;
                }
                // Consumes the comma and loads the next significant token as the text for the next
                // pass.
                tokens.Z();
                text = GWY.S(tokens, true);
            }
            // WcG.e gives the element count and y(i) the element, which is cast back to string.
            this.count = nameList.e();
            this.scopes = new string[this.count];
            this.names = new string[this.count];
            this.values = new string[this.count];
            for (int i = 0; i < this.count; i++)
            {
                this.scopes[i] = (string)scopeList.y(i);
                this.names[i] = (string)nameList.y(i);
                this.values[i] = (string)valueList.y(i);
            }
        }

        /// <summary>
        /// k, y and S index the arrays from 0 to b() - 1.
        /// </summary>
        public int b()
        {
            return this.count;
        }

        public string k(int n)
        {
            return this.scopes[n];
        }

        public string y(int n)
        {
            return this.names[n];
        }

        public string S(int n)
        {
            return this.values[n];
        }

        /// <summary>
        /// Compared with Wcz.q, and the matched keyword is stored upper-cased.
        /// </summary>
        private static string[] ScopeKeywords = new string[]
        {
            "GLOBAL",
            "SESSION",
            "LOCAL"
        };
    }
}
