/*
 * Parses a variable reference given as @@name, @@scope.name, @name or @scope.name, followed by an
 * optional LIMIT clause. The prefix is stripped and the remainder split on dots: the first of two
 * parts becomes the upper-cased scope and the second the name. LIMIT parsing fills offset and
 * limit, and a missing name or any failure in the LIMIT clause is reported as a syntax error.
 */
using System;

namespace reo150R
{
    internal sealed class GWW : Mz
    {
        private string scope;

        private string name;

        /// <summary>
        /// Both stay 0 when no LIMIT clause follows.
        /// </summary>
        private int offset;

        private int limit;

        public GWW(zG tokens)
        {
            this.offset = 0;
            this.limit = 0;
            string text = GWY.IB(tokens);
            // Example: "@@session.x" gives scope SESSION and name x. With more than one dot only
            // the first part becomes the name.
            if (text.StartsWith("@@") && text.Length > 2)
            {
                text = Wcz.w(text, 2);
                string[] parts = Wcz.S(text, ".");
                if (parts.Length == 2)
                {
                    this.scope = parts[0].ToUpper();
                    this.name = parts[1];
                }
                else
                {
                    this.name = parts[0];
                }
            } 
            else if (text.StartsWith("@") && text.Length > 1)
            {
                text = Wcz.w(text, 1);
                string[] parts = Wcz.S(text, ".");
                if (parts.Length == 2)
                {
                    this.scope = parts[0].ToUpper();
                    this.name = parts[1];
                }
                else if (parts.Length > 0)
                {
                    this.name = parts[0];
                }
                else
                {
                    this.name = text;
                }
            }

            // Skips one more token, and ParseLimit then inspects the token tokens.b() reports.
            GWY.IB(tokens);
            try
            {
                // Exceptions such as int.Parse rejecting non-numeric text become a syntax error
                // report.
                ParseLimit(tokens);
            }
            catch (Exception) {
                GFY.w("sqlSyntaxException", "Syntax error.");
            }

            if (this.name == null)
            {
                GFY.w("sqlSyntaxException", "Syntax error.");
            }
        }

        public string q()
        {
            return this.scope;
        }

        public string A()
        {
            return this.name;
        }

        /// <summary>
        /// Handles three forms: "LIMIT 10" gives offset 0 and limit 10, "LIMIT 5, 10" gives offset
        /// 5 and limit 10, and "LIMIT 10 OFFSET 5" gives offset 5 and limit 10. Any other token
        /// leaves both values unchanged.
        /// </summary>
        private void ParseLimit(zG tokens)
        {
            zW token = tokens.b();
            if (token.Equals("LIMIT"))
            {
                // get the first number
                token = tokens.Z();
                int first = int.Parse(token.bky);

                // Get the second number
                token = tokens.Z();
                if (token.Equals(","))
                {
                    token = tokens.Z();
                    this.offset = first;
                    this.limit = int.Parse(token.bky);
                }
                else
                {
                    if (token.Equals("OFFSET"))
                    {
                        token = tokens.Z();
                        this.offset = int.Parse(token.bky);
                        this.limit = first;
                    }
                    else
                    {
                        this.offset = 0;
                        this.limit = first;
                    }
                }
            }
        }
    }
}
