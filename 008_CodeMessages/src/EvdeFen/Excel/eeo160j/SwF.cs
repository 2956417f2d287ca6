/*
 * Wraps one parsed statement together with its SQL text, the SQn kind it was parsed as, and an
 * exception slot p. It also holds the static entry points that turn SQL text into such wrappers.
 * Parsing first tries SQl.m and, when that gives null, drives an Scp tokenizer through SQl.A; e
 * repeats that step to collect several statements from one text. Each typed accessor casts the
 * held statement with as, so it returns null for any other kind. m replaces the statement with the
 * result of an SQB pass and rethrows the exception that SQB reports through J.
 */
using System;
using EvdeFen.Excel.eh2vyj1c_yaf;
using EvdeFen.Excel.rdymg18b_kuo;
using EvdeFen.Excel.ob9ix76k_sEC;
namespace EvdeFen.Excel.eeo160j
{
    internal sealed class SwF : SGD
    {
        /// <summary>
        /// Private static and never assigned, so it stays null: i returns null, and w and n parse
        /// against a null statement set.
        /// </summary>
        private static SSw defaultStatements;

        private string sql;

        /// <summary>
        /// A public field assigned from outside; e stops collecting once a parsed wrapper has it
        /// set, and yU carries it over to the copy.
        /// </summary>
        public System.Exception p = null;

        private SOS statement;

        private SQn queryType = SQn.STATEMENT;

        public SwF(string sql, SOS statement, SQn queryType)
        {
            this.statement = statement;
            this.sql = sql;
            this.queryType = queryType;
        }

        public static SSw i()
        {
            SSw result = defaultStatements;
            return result;
        }

        public SOS A()
        {
            SOS result = statement;
            return result;
        }

        public string s()
        {
            string result = sql;
            return result;
        }

        public SQn H()
        {
            SQn result = queryType;
            return result;
        }

        public bool t()
        {
            // Only SELECT_QUERY, QUERY and CALL_QUERY count; every other kind, including the
            // default STATEMENT, gives false.
            return ((queryType == SQn.SELECT_QUERY) || (queryType == SQn.QUERY) || (queryType == SQn.CALL_QUERY));
        }

        public System.Exception X()
        {
            System.Exception result = p;
            return result;
        }

        public Swe V()
        {
            // This accessor and those that follow use as, so a null statement or one of another
            // type yields null rather than an InvalidCastException.
            Swe result = statement as Swe;
            return result;
        }

        public SQi e()
        {
            SQi result = statement as SQi;
            return result;
        }

        public Swi Q()
        {
            Swi result = statement as Swi;
            return result;
        }

        public SOB b()
        {
            SOB result = statement as SOB;
            return result;
        }

        public Swp l()
        {
            Swp result = statement as Swp;
            return result;
        }

        public SwS P()
        {
            SwS result = statement as SwS;
            return result;
        }

        public Swm Oy()
        {
            Swm result = statement as Swm;
            return result;
        }

        public SQQ OO()
        {
            SQQ result = statement as SQQ;
            return result;
        }

        public SQw Oi()
        {
            SQw result = statement as SQw;
            return result;
        }

        public SOQ OK()
        {
            SOQ result = statement as SOQ;
            return result;
        }

        public Swk OA()
        {
            Swk result = statement as Swk;
            return result;
        }

        public SwT ON()
        {
            SwT result = statement as SwT;
            return result;
        }

        public SwQ OU()
        {
            SwQ result = statement as SwQ;
            return result;
        }

        public Swu Oj()
        {
            Swu result = statement as Swu;
            return result;
        }

        public SwJ Os()
        {
            SwJ result = statement as SwJ;
            return result;
        }

        public SOc OH()
        {
            SOc result = statement as SOc;
            return result;
        }

        public SwY OD()
        {
            SwY result = statement as SwY;
            return result;
        }

        public SwV Ot()
        {
            SwV result = statement as SwV;
            return result;
        }

        public SwH OX()
        {
            SwH result = statement as SwH;
            return result;
        }

        public Swa OV()
        {
            Swa result = statement as Swa;
            return result;
        }

        public SQH Oe()
        {
            SQH result = statement as SQH;
            return result;
        }

        public SOp OW()
        {
            SOp result = statement as SOp;
            return result;
        }

        public object yU()
        {
            // The statement is copied through its own yU, while the SQL text and kind are reused
            // as they are; a null statement stays null.
            SwF obj = new SwF(sql, (statement == null) ? null : ((SOS)statement.yU()), queryType);
            obj.p = p;
            return obj;
        }

        public static bool l(string text)
        {
            // Whitespace is trimmed and the text lowered first, so "  Select * from t" gives true
            // and "WITH x" gives false; a null text throws NullReferenceException.
            string trimmed = text.Trim().ToLower();
            bool result = trimmed.StartsWith("select");
            return result;
        }

        public void m(SGa context)
        {
            SQB sQB = new SQB();
            // The field is overwritten with SQB's result before its error is checked, so the
            // statement has already been replaced when the exception is thrown.
            statement = sQB.jL(context, statement);
            bool flag = sQB.J() != null;
            if (flag)
            {
                throw sQB.J();
            }
        }

        public static SwF w(string text)
        {
            return H(text, defaultStatements);
        }

        public static SwF H(string text, SSw statements)
        {
            // SQl.m gets the first attempt; only a null result makes the whole text go through a
            // new tokenizer.
            SwF swF = SQl.m(text, statements);
            if (swF != null)
            {
                return swF;
            }
            return SQl.A(new Scp(text), statements);
        }

        public static SwF[] n(string text)
        {
            return e(text, defaultStatements);
        }

        public static SwF[] e(string text, SSw statements)
        {
            SlF<SwF> slF = new SlF<SwF>();
            // A non-null shortcut result becomes the only element; otherwise the tokenizer loop
            // below may yield several statements.
            SwF swF = SQl.m(text, statements);
            if (swF != null)
            {
                slF.Add(swF);
            }
            else
            {
                Scp scp = new Scp(text);
                while (!scp.Mp())
                {
                    ScS token = scp.i();
                    // When the current token reports t(), it is consumed before the next parse,
                    // except at the end of input, where the loop stops.
                    if (token.t())
                    {
                        if (scp.Mp())
                        {
                            break;
                        }
                        scp.l();
                    }

                    swF = SQl.A(scp, statements);
                    if (swF != null)
                    {
                        slF.Add(swF);
                        // A wrapper that carries an exception ends the loop, so it is the last
                        // element and later text is not parsed.
                        if (swF.X() != null)
                        {
                            break;
                        }
                    }
                }

                // If the loop produced nothing, the tokenizer's Q builds the "Empty statement."
                // error that is thrown.
                if (slF.s() == 0)
                {
                    throw scp.Q(SQD.A("Empty statement."));
                }
            }

            return slF.k(typeof(SwF));
        }
    }
}
