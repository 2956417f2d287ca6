/*
 * Extends the MQ parser with two statement forms. dK accepts an inline JSON object as a table. It
 * feeds token text character by character into a JsonScanner until the braces balance, then reads
 * an alias, optionally after AS, and returns an SlK holding the JSON text. dT accepts SELECT [TOP
 * n] list FROM table [AS] alias JOIN x IN path, builds an Slj and lets processJoins read the
 * joins. For other SELECT shapes it rewinds to the saved token position and either returns null or
 * defers to base.dT. SCOPE_IDENTITY selects are parsed with an xd parser.
 */
using System ;


namespace ehp200V
{
    internal class Sdr : MQ
    {
        // Collects the characters of an inline JSON object until its
        // closing brace is reached.
        private sealed class JsonScanner
        {
            /// <summary>
            /// InString and Escaped keep braces inside string literals from being counted. Append
            /// sets only InString, Normal and Escaped.
            /// </summary>
            private enum ScanState
            {
                InString = 0,
                Other = 1,
                Normal = 2,
                Escaped = 3
            }

            public JsonScanner()
            {
            }

            /// <summary>
            /// Because the depth check follows every character, the first character must be "{" so
            /// that the depth becomes 1; any other first character ends the scan at once. For
            /// {"a":"}"} the brace inside the string is ignored, and the depth returns to 0 only at
            /// the last character.
            /// </summary>
            public void Append(char c)
            {
                switch (mState)
                {
                    case ScanState.InString:
                        if (c == '\"')
                        {
                            mState = ScanState.Normal;
                        }
                        else if (c == '\\')
                        {
                            mState = ScanState.Escaped;
                        }
                        break;
                    case ScanState.Normal:
                        if (c == '\"')
                        {
                            mState = ScanState.InString;
                        }
                        else if (c == '{')
                        {
                            mDepth++;
                        }
                        else if (c == '}')
                        {
                            mDepth--;
                        }
                        break;
                    // In Escaped the escaped character is kept literally and the state returns to
                    // mPrevState, which the check below left at InString when the backslash was
                    // read.
                    case ScanState.Escaped:
                        mState = mPrevState;
                        break;
                    default:
                        break;
                }

                // The character is buffered before the depth check, so the closing brace is part
                // of GetText.
                mBuffer.Md(c);
                if (mDepth == 0)
                {
                    // Completion is signalled by throwing CQ; dK's catch treats any exception as
                    // the end of the object.
                    throw new CQ("200", "Done.");
                }

                if (mState != ScanState.Escaped)
                {
                    mPrevState = mState;
                }
            }

            public string GetText()
            {
                string rv = mBuffer.ToString();
                return rv;
            }

            private int mDepth = 0;
            private ScanState mState = ScanState.Normal;
            private ScanState mPrevState = ScanState.Normal;
            private gBS mBuffer = new gBS();

        }

        public override nlB dK(nMS tok)
        {
            nMg i = tok.F();

            // a "{" starts an inline JSON object that is used as a table
            if (i.N("{") == true)
            {
                Sdr.JsonScanner json = new Sdr.JsonScanner();
                nMg r;
                char c;

                while (!tok.t())
                {
                    r = tok.c();
                    try
                    {
                        // For tokens whose F flag is set, appendQuote puts '"' before and after
                        // the token text, so the scanner sees string delimiters around it.
                        appendQuote(json, r);
                        char[] chars = r.g.ToCharArray();
                        int v = 0;
                        while (v < chars.Length)
                        {
                            c = chars[v];
                            // When the depth reaches 0 inside a token, the rest of that token's
                            // characters are not added.
                            json.Append(c);
                            v++;
                        }

                        appendQuote(json, r);
                    }
                    catch (System.Exception)
                    {
                        // done 
                        break;
                    }
                }

                // No tokens left after the scan means the statement is rejected, so an alias must
                // always follow the object.
                if (tok.t() == true)
                {
                    throw tok.B("Invalid JSON Markup.");
                }

                i = tok.F();

                if ((i.F == false) && (i.N("AS") == true))
                {
                    tok.c();
                }

                // the alias name must follow
                if (((i.F == false) && (i.N(",") == true)) || ((i.F == false) && (i.g.Equals("FROM") == true)))
                {
                    // A comma or FROM in place of the alias, where the token's F flag is clear, is
                    // reported together with the token found.
                    throw tok.B("Expected alias name found " + i.g + ".");
                }

                string aliasName = tok.c().g;

                // The virtual table is an nMf of kind (nMT)2 whose text is the whole scanned
                // object, braces included.
                nMf vTable = new nMf((nMT)2, json.GetText());
                return new SlK(aliasName, vTable);
            }
            else
            {
                return base.dK(tok);
            }
        }


        private void appendQuote(Sdr.JsonScanner json, nMg i)
        {
            if (i.F)
            {
                json.Append('\"');
            }
        }

        public override ndx nW()
        {
            return ndx.blq;
        }

        public override nlg dT(nMS tok)
        {
            nlg rv = null;
            // s collects the parts of the query. i holds the start position so each rejected shape
            // can rewind with tok.N(i) before returning null or calling base.dT.
            njx s = new njx((MQ)new Sdr());
            int i = tok.G();
            nMg c = tok.F();

            if (c.N("SELECT"))
            {
                tok.c();

                c = tok.F();
                if ((c.F == false) && c.N("TOP"))
                {
                    tok.c();
                    // The token after TOP is stored on s as an nMf of kind (nMT)4.
                    s.p((nlx)new nMf((nMT)4, tok.c().g));
                }

                // c still holds the token after SELECT (or TOP), so only a SCOPE_IDENTITY there
                // takes the xd path.
                if (c.N("SCOPE_IDENTITY") == false)
                {
                    // if we have  SELECT a, b, c FROM ...
                    // we need to add the expressions!
                    s.AT(nfS.U(tok, s));

                    // INTO, DISTINCT or a missing FROM after the select list rewinds and returns
                    // null.
                    if (tok.F().N("INTO") == true)
                    {
                        tok.N(i);
                        return null;
                    }

                    if (tok.F().N("DISTINCT") == true)
                    {
                        tok.N(i);
                        return null;
                    }

                    if (tok.F().N("FROM") == false)
                    {
                        tok.N(i);
                        return null;
                    }

                    tok.q("FROM");

                    // if we have a "FROM <table>
                    int op = tok.G();
                    nMg w4 = tok.c();
                    c = tok.F();

                    string tableName = w4.g;

                    string ainName = tableName;

                    if ((c.F == false) && (c.N("AS") == true))
                    {
                        tok.c();
                        c = tok.F();
                    }

                    // Unless the next token's m is (nMW)1, it is consumed as the alias; otherwise
                    // ainName stays the table name.
                    if (c.m != (nMW)1)
                    {
                        w4 = tok.c();
                        ainName = w4.g;
                        c = tok.F();
                    }

                    nMh b = new nMh((string)null, (string)null, tableName, ainName);

                    // only "FROM <table> JOIN <alias> IN ..." is handled here
                    if ((c.F == false) && (c.N("JOIN") == true))
                    {
                        // These two calls consume JOIN and the join alias, and an IN must come
                        // next. processJoins then starts from that position.
                        tok.c();
                        tok.c();

                        c = tok.F();

                        if (c.N("IN") == false)
                        {
                            tok.N(i);
                            return base.dT(tok);
                        }

                        // The FROM table is added to s only for this JOIN ... IN shape.
                        s.Al(b);
                    }
                    else
                    {
                        tok.N(i);
                        return base.dT(tok);
                    }

                    // After the joins, nfS reads the rest of the statement into rv, including
                    // HAVING when it follows.
                    rv = new Slj((nja)s, Slj.U((nja)s));
                    processJoins((Slj)rv, (nMS)tok);

                    ((nlg)rv).Aj(nfS.s((nMS)tok, (nlg)rv));

                    nfS.JY((njx)rv, (nMS)tok);

                    c = tok.F();
                    if (c.N("HAVING"))
                    {
                        tok.c();
                        ((Slj)rv).o(nfS.D((nMS)tok, rv));
                    }
                    nfS.Jr((njx)rv, (nMS)tok);
                }
                else
                {
                    tok.N(i);
                    rv = nfS.J(tok, (MQ)new xd()).N();
                }

                // Everything up to and including the token equal to nMg.H is consumed, so trailing
                // tokens are dropped.
                c = tok.F();
                if (c.Equals(nMg.H))
                {
                    tok.c();
                }
                else
                {
                    while (!tok.c().Equals(nMg.H))
                    {
                    }
                }
            }

            return rv;
        }

        private void processJoins(Slj s, nMS tok)
        {
            int i = tok.G();

            nlQ<Slp> v = new nlQ<Slp>();

            while (!tok.t())
            {
                try
                {
                    // Each pass consumes IN and the path's first token. Each following token whose
                    // m is (nMW)11 is then appended together with the token after it, so path
                    // tokens p, ., q come out as p.q.
                    nMg x = tok.w();
                    gBS q = (new gBS());
                    Slp t;

                    tok.c();

                    nMg b = tok.c();
                    gBS fT = new gBS(b.g);

                    while (tok.F().m == (nMW)11)
                    {
                        fT.Md(tok.c().g).Md(tok.c().g);
                    }

                    // For join alias t and path c.tags the entry text is "JOIN t IN c.tags", and
                    // the table list also receives the path under the alias.
                    q.Md($"JOIN {x.g} IN ").Md(fT);
                    t = new Slp(x.g, (string)(fT.ToString()));

                    s.F((nMh)(new nMh(fT.ToString(), x.g)));

                    t.B(q.ToString());
                    v.Add(t);

                    i = tok.G();

                    // Another JOIN continues the loop after its alias is consumed; any other token
                    // is given back by rewinding, and the list ends.
                    nMg qqq = tok.c();
                    if (qqq.N("JOIN"))
                    {
                        tok.c();
                    }
                    else
                    {
                        tok.N(i);
                        break;
                    }
                }
                catch (System.Exception)
                {
                    // After a failure the position is restored, and the loop ends.
                    tok.N(i);
                    break;
                }
            }

            // The join list is stored on s even when it is empty.
            s.L(v);
        }
    }
}
