/*
 * Parses a shell-style command that must start with db and contain a find(...) call; N does the
 * parsing and R returns the resulting uIh. N cuts off the last ".json()" and notes it, then splits
 * the rest on dots. Tokens between db and find become the prefix, and the find call's dotted
 * pieces are rejoined until one ends with ")". The static i splits argument text at commas outside
 * braces.
 */
using System;
using dgp200P;

namespace dgp200P
{
    internal sealed class uIu
    {
        private readonly string input;
        private Yar tokens;
        /// <summary>
        /// Null until N completes without throwing.
        /// </summary>
        private uIS command;

        public uIu(string input)
        {
            this.input = input;
        }

        private bool HasMoreTokens()
        {
            bool hasMore = false;
            hasMore = this.tokens.Ah();
            return hasMore;
        }

        public void N()
        {
            int index;
            // Only text before the last ".json()" is tokenized, and jsonaccess is set; for
            // example, db.c.find({}).json() keeps db.c.find({}).
            index = this.input.LastIndexOf(".json()");
            bool jsonaccess = false;
            bool check;
            check = -1 != index;
            if (check)
            {
                string shpath = this.input;
                this.tokens = new Yar(Yav.C(shpath, 0, index), ".");
                jsonaccess = true;
            }
            else
            {
                this.tokens = new Yar(this.input, ".");
            }
            // The first token must match "db" through NJ.wa, otherwise hT is thrown.
            check = !(this.HasMoreTokens() && NJ.wa("db", this.tokens.N()));
            if (check)
            {
                throw new hT("ShellCmdParser", "The command must start with the 'db' keyword.");
            }
            lST<string> prefixTokens = new lST<string>();
            YaP findCommand = new YaP();
            while (this.HasMoreTokens())
            {
                string cmd = this.tokens.N();
                // Dots inside the arguments split them into several tokens, so pieces are joined
                // back with "." until one ends in ")". For example, find({a.b:1}) arrives as
                // find({a and b:1}) and is rebuilt as find({a.b:1}).
                bool isFind = cmd.StartsWith("find(");
                if (isFind)
                {
                    findCommand.wz(cmd);
                    bool closed;
                    closed = cmd.EndsWith(")");
                    if (closed)
                    {
                        break;
                    }
                }
                else
                {
                    bool started;
                    started = 0 < findCommand.B();
                    if (started)
                    {
                        findCommand.wz(".").wz(cmd);
                        if (cmd.EndsWith(")"))
                        {
                            break;
                        }
                    }
                    else
                    {
                        // Tokens seen before find are kept as the prefix, so db.orders.find()
                        // keeps just orders.
                        prefixTokens.Add(cmd);
                    }
                }
            }
            bool unsupported;
            // Rejected when tokens.s() is true after the loop or when no find piece was seen.
            unsupported = this.tokens.s() || 0 == findCommand.B();
            if (unsupported)
            {
                throw new hT("ShellCmdParser", "Only the find command is currently supported.");
            }
            string cmd2;
            cmd2 = findCommand.ToString();
            bool complete;
            complete = cmd2.EndsWith(")");
            if (complete)
            {
                // Yav.C gets the position after the first "(" and cmd2.Length - 1, the index of
                // the closing ")", so find({a:1}) yields {a:1}.
                this.command = new uIh(prefixTokens, Yav.C(cmd2, cmd2.IndexOf("(") + 1, cmd2.Length - 1), jsonaccess);
            }
            else
            {
                throw new hT("ShellCmdParser", NJ.VL("The command '{0}' is missing closing symbol ')'.", new string[]
                {
                    cmd2
                }));
            }
        }

        public uIS R()
        {
            uIS result = this.command;
            return result;
        }

        /// <summary>
        /// Depth rises on { and falls on }, and only commas at depth 0 split; those commas are
        /// dropped. For example, "{a:1,b:2},{c:3}" gives "{a:1,b:2}" and "{c:3}". A null json gives
        /// an empty array, and braces inside quoted text are counted as well.
        /// </summary>
        public static string[] i(string json)
        {
            lST<string> parts = new lST<string>();
            YaP buf = new YaP();
            int brackets = 0;
            int num = 0;
            while (json != null && num < json.Length)
            {
                char c = json[num];
                bool check;
                check = '{' == c;
                if (check)
                {
                    brackets++;
                }
                check = '}' == c;
                if (check)
                {
                    brackets--;
                }
                check = ',' == c && 0 == brackets;
                if (check)
                {
                    parts.Add(buf.ToString());
                    buf.G(0);
                }
                else
                {
                    buf.wz(c);
                }
                num++;
            }
            bool hasRest;
            // The last piece is added only when buf.B() is above 0, so a trailing comma adds
            // nothing.
            hasRest = 0 < buf.B();
            if (hasRest)
            {
                parts.Add(buf.ToString());
            }
            string[] rawjsons = parts.p(typeof(string));
            return rawjsons;
        }
    }
}
