/*
 * Parses the tokens of a statement into either a variable assignment or an option with a value.
 * When the first token begins with "@", the assignment form is used and base.S parses the right
 * side. Otherwise each further token is joined onto the option name until the name matches a
 * KnownOptions entry or the last token is reached. The remaining tokens are then joined into
 * Value, with single spaces between them.
 */
namespace rno150J {
    using System;

    internal sealed class SetStatement : YY
    {
        public string Option;
        public string Value;
        public string VariableName;
        public YZ Expression;

        public SetStatement(MZ parser)
        {
            MS token = parser.A();
            this.Option = token.F;
            if (this.Option == null)
            {
                // A first token with no text ends parsing with pWR code 0x10.
                throw new pWR(0x10, pWK.f(parser.w()));
            }
            if (this.Option.StartsWith("@"))
            {
                this.VariableName = token.F;
                parser.S("=");
                parser.A();
                this.Expression = base.S(parser);
            }
            else
            {
                // True while tokens still belong to the option name. It is cleared once the name
                // is known or parser.Bj() holds after a read, so the final token goes to Value
                // even when the name is never recognised.
                bool readingOption = true;
                while (!parser.Bj())
                {
                    token = parser.A();
                    if (parser.Bj())
                    {
                        readingOption = false;
                    }
                    if (readingOption)
                    {
                        // Tokens with null or empty text are skipped for both the name and the
                        // value.
                        if ((token.F != null) && (token.F.Length > 0))
                        {
                            this.Option = this.Option + " " + token.F;
                        }
                        // Example: TRANSACTION, ISOLATION, LEVEL, READ, COMMITTED builds
                        // "TRANSACTION ISOLATION" (unknown), then "TRANSACTION ISOLATION LEVEL"
                        // (known), so Value becomes "READ COMMITTED".
                        if (IsKnownOption(this.Option))
                        {
                            readingOption = false;
                        }
                    }
                    else if ((token.F != null) && (token.F.Length > 0))
                    {
                        if (this.Value == null)
                        {
                            this.Value = token.F;
                        }
                        else
                        {
                            this.Value = this.Value + " " + token.F;
                        }
                    }
                }
            }
        }

        public bool IsVariableAssignment()
        {
            return ((this.Option != null) && this.Option.StartsWith("@"));
        }

        /// <summary>
        /// Each entry is checked in turn with XFY.i.
        /// </summary>
        private static bool IsKnownOption(string option)
        {
            foreach (string str in KnownOptions)
            {
                if (XFY.i(str, option))
                {
                    return true;
                }
            }
            return false;
        }

        private static string[] KnownOptions = new string[] { 
            "SHOWPLAN_ALL", "SHOWPLAN_TEXT", "SHOWPLAN_XML", "STATISTICS IO", "STATISTICS XML", "STATISTICS PROFILE", "STATISTICS TIME", "TRANSACTION ISOLATION LEVEL"
         };
    }
}
