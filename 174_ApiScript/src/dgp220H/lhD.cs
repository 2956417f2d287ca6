namespace dgp220H
{
    /// <summary>
    /// Defines the parser of the shell command that queries a collection with find.
    /// </summary>
    internal sealed class lhD
    {
        /// <summary>
        /// The command text.
        /// </summary>
        private readonly string command;

        /// <summary>
        /// The tokenizer of the command text.
        /// </summary>
        private aPD tokenizer;

        /// <summary>
        /// The parsed command.
        /// </summary>
        private lhi parsed;

        /// <summary>
        /// Initializes a new instance of the <see cref="lhD"/> class.
        /// </summary>
        /// <param name="command">The command text.</param>
        public lhD(string command)
        {
            this.command = command;
        }

        /// <summary>
        /// Returns whether the tokenizer has more tokens.
        /// </summary>
        private bool HasMoreTokens()
        {
            bool hasMore = tokenizer.Wr();
            return hasMore;
        }

        /// <summary>
        /// Parses the command.
        /// </summary>
        public void U()
        {
            // A trailing ".json()" is cut off before tokenizing, and sets the JSON output flag.
            int jsonIndex = command.LastIndexOf(".json()");
            bool asJson = false;
            if (jsonIndex != -1)
            {
                string text = command;
                tokenizer = new aPD(aKX.T(text, 0, jsonIndex), ".");
                asJson = true;
            }
            else
            {
                tokenizer = new aPD(command, ".");
            }

            // The first token must be "db", matched by yh.oK.
            if (!(HasMoreTokens() && yh.oK("db", tokenizer.Y())))
            {
                throw new jq("ShellCmdParser", "The command must start with the 'db' keyword.");
            }

            Xma<string> collectionNames = new Xma<string>();
            aKj findCall = new aKj();
            while (HasMoreTokens())
            {
                string token = tokenizer.Y();
                // Dots inside the find arguments split them into several tokens, so they are
                // joined again until a token ends with ")".
                if (token.StartsWith("find("))
                {
                    findCall.ys(token);
                    if (token.EndsWith(")"))
                    {
                        break;
                    }
                }
                else if (findCall.Wt() > 0)
                {
                    // The argument of find contains dots.
                    findCall.ys(".").ys(token);
                    if (token.EndsWith(")"))
                    {
                        break;
                    }
                }
                else
                {
                    // Tokens before find form the collection name, which may itself contain dots.
                    collectionNames.Add(token);
                }
            }

            // Leftover tokens after find, or no find at all, mean this is not a plain find
            // command.
            if (tokenizer.a() || findCall.Wt() == 0)
            {
                throw new jq("ShellCmdParser", "Only the find command is currently supported.");
            }

            string find = findCall.ToString();
            if (!find.EndsWith(")"))
            {
                throw new jq("ShellCmdParser", yh.gm("The command '{0}' is missing closing symbol ')'.", new string[] { find }));
            }

            // The text between the first "(" and the last character becomes the argument; for
            // "find({a:1})" it is "{a:1}".
            parsed = new lhu(collectionNames, aKX.T(find, find.IndexOf("(") + 1, find.Length - 1), asJson);
        }

        /// <summary>
        /// Returns the parsed command.
        /// </summary>
        public lhi C()
        {
            lhi result = parsed;
            return result;
        }

        /// <summary>
        /// Splits the arguments at the commas outside of braces.
        /// </summary>
        /// <param name="arguments">The arguments text.</param>
        /// <returns>The separated arguments.</returns>
        public static string[] a(string arguments)
        {
            int depth = 0;
            Xma<string> parts = new Xma<string>();
            aKj current = new aKj();
            for (int i = 0; arguments != null && i < arguments.Length; i++)
            {
                char ch = arguments[i];
                if (ch == '{')
                {
                    // Only braces are tracked, so commas inside brackets or strings still split
                    // the arguments.
                    depth++;
                }
                if (ch == '}')
                {
                    depth--;
                }
                if (ch == ',' && depth == 0)
                {
                    parts.Add(current.ToString());
                    current.B(0);
                }
                else
                {
                    current.ys(ch);
                }
            }

            // A trailing empty part is dropped; null or empty input gives an empty array.
            if (current.Wt() > 0)
            {
                parts.Add(current.ToString());
            }

            string[] result = parts.n(typeof(string));
            return result;
        }
    }
}
