/*
 * Builds the shared name-to-function table and defines more functions with the same Clr shape.
 * These are expression evaluation (EXPR), file size and modified time from a URI, day name and
 * day-number accessors, and date truncation by upper-case format codes (DATE_TRUNC). NMw.e creates
 * the table on its first call, with one new instance per name, and every later call returns that
 * same table. Each function's Sh receives evaluated arguments and returns a value. NMA also
 * supplies a result type through wY and converts its value to the type the requester reports.
 */
using System;
using System.Collections.Generic;

namespace ue240u {
	class NMw {
        /// <summary>
        /// Created on the first call to e and never replaced after that. syncRoot guards its
        /// creation.
        /// </summary>
        private static NqZ<string, ClI> functions;
        private static readonly object syncRoot = new object();
        /// <summary>
        /// Builds the table once under a lock and returns the same instance afterwards. Lookups ignore
        /// case using the invariant culture, so "abs" and "ABS" resolve to the same entry.
        /// </summary>
        public static NqZ<string, ClI> e() {
            lock (syncRoot) {
            bool flag = !(functions == null);
            if (!flag) {
                // Each bQ call pairs a name with a new instance. Aliases such as EOMONTH and
                // LAST_DAY, or CEILING and CEIL, get separate instances of one class. The static
                // constructors of NMF, NMu and NMr have run by the time their instances are
                // created here.
                functions = new NqZ<string, ClI>(
                    (System.Collections.Generic.IComparer<string>)System.StringComparer.InvariantCultureIgnoreCase);
                functions.bQ("ABS", new Nkk());
                functions.bQ("EXPR", new NMA());
                functions.bQ("SUBSTRING", new NeD());
                functions.bQ("JSON_ESCAPE", new Nrq());
                functions.bQ("JSON_EXTRACT", new NrA());
                functions.bQ("JSON_AVG", new Nrx());
                functions.bQ("JSON_COUNT", new Nrp());
                functions.bQ("JSON_MAX", new Nru());
                functions.bQ("JSON_MIN", new Nrs());
                functions.bQ("JSON_SUM", new NrD());
                functions.bQ("CONCAT", new Nkx());
                functions.bQ("UPPER", new NvM());
                functions.bQ("ASCII", new Nkr());
                functions.bQ("CHAR", new Nkb());
                functions.bQ("CHARINDEX", new Nkw());
                functions.bQ("INDEXOF", new Nrj());
                functions.bQ("CONTAINS", new Nkp());
                functions.bQ("LEN", new NFk());
                functions.bQ("LTRIM", new NFv());
                functions.bQ("NCHAR", new NFp());
                functions.bQ("SOUNDEX", new Nel());
                functions.bQ("SPACE", new Neb());
                functions.bQ("TRIM", new NvI());
                functions.bQ("RTRIM", new Ner());
                functions.bQ("UNICODE", new Nvk());
                functions.bQ("PATINDEX", new NFu());
                functions.bQ("STR", new Neq());
                functions.bQ("QUOTENAME", new NFZ());
                functions.bQ("STUFF", new Nes());
                functions.bQ("REPLACE", new NeN());
                functions.bQ("FORMAT", new NrC());
                functions.bQ("REPLICATE", new NeI());
                functions.bQ("LEFT", new NFo());
                functions.bQ("REVERSE", new Neo());
                functions.bQ("RIGHT", new Nek());
                functions.bQ("LOWER", new NFe());
                functions.bQ("STARTSWITH", new Nep());
                functions.bQ("ENDSWITH", new NMx());
                functions.bQ("XML_ESCAPE", new Nve());
                functions.bQ("XML_EXTRACT", new Nvv());
                functions.bQ("TOSTRING", new NvC());
                functions.bQ("CURRENT_TIMESTAMP", new NkD());
                functions.bQ("DATEFROMPARTS", new NMt());
                functions.bQ("DATENAME", new NMC());
                functions.bQ("DATEPART", new NMN());
                functions.bQ("DATETIME2FROMPARTS", new NMI());
                functions.bQ("EOMONTH", new NMp());
                functions.bQ("LAST_DAY", new NMp());
                functions.bQ("SMALLDATETIMEFROMPARTS", new Nej());
                functions.bQ("ISALPHABETIC", new Nrl());
                functions.bQ("ISALPHANUMERIC", new Nrb());
                functions.bQ("ISDATE", new Nrw());
                functions.bQ("ISNUMERIC", new NrY());
                functions.bQ("SYSUTCDATETIME", new NeH());
                functions.bQ("DATETIMEFROMPARTS", new NMo());
                functions.bQ("TIMEFROMPARTS", new Nvt());
                functions.bQ("YEAR", new Nvj());
                functions.bQ("MONTH", new NFY());
                functions.bQ("DAY", new NMe());
                functions.bQ("DATEDIFF", new NkZ());
                functions.bQ("DATEADD", new NkH());
                functions.bQ("FROM_UNIXTIME", new NrI());
                functions.bQ("ACOS", new NkM());
                functions.bQ("ASIN", new NkF());
                functions.bQ("ATAN", new Nke());
                functions.bQ("ATN2", new Nkj());
                functions.bQ("CEILING", new Nkl());
                functions.bQ("CEIL", new Nkl());
                functions.bQ("COS", new Nkq());
                functions.bQ("COT", new NkA());
                functions.bQ("DEGREES", new NMY());
                functions.bQ("EXP", new NMq());
                functions.bQ("FLOOR", new Nrt());
                functions.bQ("LOG", new NFr());
                functions.bQ("LOG10", new NFF());
                functions.bQ("PI", new NFs());
                functions.bQ("POWER", new NFg());
                functions.bQ("RADIANS", new Net());
                functions.bQ("RAND", new NeC());
                functions.bQ("ROUND", new NeM());
                functions.bQ("SIGN", new Nee());
                functions.bQ("SIN", new Nev());
                functions.bQ("SQRT", new NeY());
                functions.bQ("SQUARE", new Nex());
                functions.bQ("TAN", new NeZ());
                functions.bQ("CURRENT_DATE", new Nku());
                functions.bQ("GETDATE", new Nrk());
                functions.bQ("GETUTCDATE", new NrM());
                functions.bQ("SYSDATETIME", new Neg());
                functions.bQ("STRTODATE", new Neu());
                functions.bQ("HEX", new Nre());
                functions.bQ("FDQUARTER", new NMD());
                functions.bQ("LDQUARTER", new NFC());
                functions.bQ("FDMONTH", new NMs());
                functions.bQ("LDMONTH", new NFt());
                functions.bQ("FDWEEK", new NMg());
                functions.bQ("LDWEEK", new NFN());
                functions.bQ("NEGATE", new NFq());
                functions.bQ("QUARTER", new NFH());
                functions.bQ("MOD", new NFw());
                functions.bQ("WEEK", new NvF());
                functions.bQ("HOUR", new Nrv());
                functions.bQ("MINUTE", new NFb());
                functions.bQ("SECOND", new NeF());
                functions.bQ("DAYOFWEEK", new NMl());
                functions.bQ("DAYOFMONTH", new NMj());
                functions.bQ("DAYOFYEAR", new NMb());
                functions.bQ("LOCATE", new NFM());
                functions.bQ("ATAN2", new Nkv());
                functions.bQ("CHAR_LENGTH", new NkY());
                functions.bQ("OCTET_LENGTH", new NFA());
                functions.bQ("DATE_FORMAT", new NMk());
                functions.bQ("TRUNC", new Nvo());
                functions.bQ("DATE_TRUNC", new NMr());
                // DATE_TRUNC and DATE_TRUNC2 are different classes, with separate part tables and
                // argument orders. NMr takes the value first and the part second, while NMF takes
                // the part first.
                functions.bQ("DATE_TRUNC2", new NMF());
                functions.bQ("DATE", new Nkg());
                functions.bQ("FILESIZE", new NMZ());
                functions.bQ("FILEMODIFIEDTIME", new NMH());
                functions.bQ("TO_DAYS", new NvN());
                functions.bQ("LAST_WEEK", new NrH());
                functions.bQ("LAST_MONTH", new Nrg());
                functions.bQ("LAST_YEAR", new NrZ());
                functions.bQ("GREATEST", new Nrr());
                functions.bQ("LEAST", new NFI());
                functions.bQ("FROM_DAYS", new NrN());
                functions.bQ("_ROW_NUMBER_", new Nvl());
                functions.bQ("HASHBYTES", new NrF());
                functions.bQ("MASK", new NFl());
                functions.bQ("EXTRACT", new NMu());
                functions.bQ("POSITION", new NFD());
                functions.bQ("CURRENT_TIME", new Nks());
                functions.bQ("DAYNAME", new NMv());
                functions.bQ("MONTHNAME", new NFx());
                functions.bQ("MAKEDATE", new NFj());
                functions.bQ("SPLIT", new New());
                functions.bQ("STRING_COMPARE", new NeA());
            }
            }
            return functions;
        }

        public NMw() {
        }
    }

    /// <summary>
    /// EXPR works in one of two ways. With exactly three arguments it applies one binary operator
    /// to two operands. With any other count it looks only at args[0], either evaluating it as
    /// expression text or passing a non-string value through.
    /// </summary>
    class NMA : Clr {
        /// <summary>
        /// Returned by wN. The parameterless constructor sets it to false.
        /// </summary>
        private bool isWindow;
        public NMA() : this(false) {
        }

        public NMA(bool isWindow)
            : base("EXPR", -99, 1, 3) {
            this.isWindow = isWindow;
        }

        public override bool wN() {
            return isWindow;
        }

        /// <summary>
        /// The operator token is matched with exact, ordinal equality, so surrounding spaces or an
        /// unlisted token such as "**" throw. Seven tokens are accepted.
        /// </summary>
        public static Ntq n(string expr) {
            bool flag = !expr.Equals("||");
            if (!flag) {
                return Ntq.CONCAT;
            }

            flag = !expr.Equals("+");
            if (!flag) {
                return Ntq.ADD;
            }

            flag = !expr.Equals("-");
            if (!flag) {
                return Ntq.SUBTRACT;
            }

            flag = !expr.Equals("*");
            if (!flag) {
                return Ntq.MULTIPLY;
            }

            flag = !expr.Equals("/");
            if (!flag) {
                return Ntq.DIVIDE;
            }

            flag = !expr.Equals("%");
            if (!flag) {
                return Ntq.MODULUS;
            }

            flag = !expr.Equals("&");
            if (!flag) {
                return Ntq.BITAND;
            }

            throw Nro.X("Function", Nro.e("Invalid expression syntax {0}.", new object[] { expr }), new object[0]);
        }

        public override bool wJ() {
            return true;
        }

        public override object Sh(CNH requester, object[] args) {
            n(args);
            object ret = null;
            bool flag = !(args.Length == 3);
            if (!flag) {
                // A null operator becomes the empty string, which n rejects with the syntax error.
                string oper = ((args[0] == null) ? "" : ("" + args[0]));
                Ntq op = n(oper);
                flag = !X(args[1]);
                // An operand for which X is true becomes an NCD of type NCH.NULL instead of going
                // through NCq.yU. A NULL-typed result from Ntp.K is returned as null.
                NCD arg1 = (flag ? NCq.yU(args[1]) : new NCD(NCH.NULL, (string)null));
                flag = !X(args[2]);
                NCD arg2 = (flag ? NCq.yU(args[2]) : new NCD(NCH.NULL, (string)null));
                NCD result = Ntp.K(op, arg1, arg2);
                flag = !(result.R() == NCH.NULL);
                if (!flag) {
                    ret = null;
                } else {
                    ret = result.j();
                }
            } else {
                flag = !(args[0] is string);
                if (!flag) {
                    string text = (string)args[0];
                    // Text for which jj.Yd is false is returned as the same string, without being
                    // evaluated.
                    flag = !jj.Yd(text);
                    if (!flag) {
                        ret = (string)args[0];
                    } else {
                        try {
                            // Only eb exceptions from er.W(text).m(null) are caught here. Any
                            // other exception type propagates unchanged.
                            ret = er.W(text).m(null);
                        } catch (eb ex) {
                            // When ex.K() is positive, the message is the text between two jj.atd
                            // values, followed by ex.K() - 1 spaces and a caret; an ex.K() of 3
                            // puts two spaces before the caret. Otherwise the message stays empty.
                            string message = "";
                            flag = !(ex.K() > 0);
                            if (!flag) {
                                message += (jj.atd + text) + jj.atd;
                                for (int i = 0; i < ex.K() - 1; i++) {
                                    message += " ";
                                }

                                message += "^";
                            }

                            throw Nro.X("Function", Nro.e("Invalid expression syntax {0}.", new object[] { message }), new object[0]);
                        }
                    }
                } else {
                    ret = args[0];
                }
            }

            // The value from either branch is converted with Clr.K.pY to the type that
            // requester.j() reports, using its c and F members. When requester.j() is null, the
            // value is returned unconverted.
            CHC type = requester.j();
            flag = !(type != null);
            object cast;
            if (!flag) {
                cast = Clr.K.pY(ret, type.c, type.F, null);
            } else {
                cast = ret;
            }

            return cast;
        }

        /// <summary>
        /// Chooses the numeric type code of the result. With three argument types and a matched
        /// operator, "||" gives 16. "+" gives 16 when either operand's wi().m() or wc().g() is 16,
        /// and 8 otherwise. Every other operator gives 8. With one argument type the code comes
        /// from its wc().g(). All other shapes keep -99, the same code passed to the base
        /// constructor.
        /// </summary>
        public override Clu wY(Clu[] types) {
            int sql_type = -99;
            bool flag = !(types.Length != 3 || types[0].wi() == null);
            if (flag) {
                Ntq op;
                try {
                    op = n(types[0].wi().O(null));
                } catch (Exception ex) {
                    // Any failure to read or match the operator is re-thrown as an FD carrying
                    // jj.If of the exception.
                    throw new FD("", jj.If(ex));
                }

                flag = !(op == Ntq.CONCAT);
                if (!flag) {
                    sql_type = 16;
                } else {
                    flag = !(op == Ntq.ADD);
                    if (!flag) {
                        flag = (types[1].wi() != null && types[1].wi().m() == 16) || (types[2].wi() != null && types[2].wi().m() == 16);
                        if (flag) {
                            sql_type = 16;
                        } else {
                            flag = types[1].wc() != null && types[1].wc().g() == 16;
                            if (flag) {
                                sql_type = 16;
                            } else {
                                flag = types[2].wc() != null && types[2].wc().g() == 16;
                                if (flag) {
                                    sql_type = 16;
                                } else {
                                    sql_type = 8;
                                }
                            }
                        }
                    } else {
                        sql_type = 8;
                    }
                }
            } else {
                flag = !(types.Length != 1 || types[0].wc() == null);
                if (flag) {
                    sql_type = types[0].wc().g();
                }
            }

            Nol prop = new Nol(-1, "", "", "", "", wA(), wA(), sql_type, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null);
            Clu result = new Cls(prop, null);
            return result;
        }
    }

    /// <summary>
    /// FILESIZE requires text that passes jj.Yd. It transforms the text with jj.I and builds an IFH
    /// from it, then returns U(). A failed construction, or an IFH for which g() or z() is false,
    /// throws the same invalid-URI error.
    /// </summary>
    class NMZ : Clr {
        public NMZ() : base("FILESIZE", 12, 1, 1) {
        }

        public override object Sh(CNH requester, object[] args) {
            n(args);
            string strURI = Clr.K.SM(args[0], null);
            bool flag = !jj.Yd(strURI);
            if (!flag) {
                // The message is given an empty string here rather than the rejected text.
                throw Nro.X("Function", "The URI is invalid '{0}'.", new object[] { "" });
            }

            strURI = jj.I(strURI);
            IFH uriFifo;
            try {
                uriFifo = new IFH(strURI);
            } catch (Exception) {
                throw Nro.X("Function", "The URI is invalid '{0}'.", new object[] { strURI });
            }

            flag = uriFifo.g() && uriFifo.z();
            if (!flag) {
                throw Nro.X("Function", "The URI is invalid '{0}'.", new object[] { strURI });
            }

            object length = uriFifo.U();
            return length;
        }
    }

    /// <summary>
    /// FILEMODIFIEDTIME applies the same URI checks as FILESIZE. It then turns the long from e()
    /// into a date through FH.e(date, false).O().
    /// </summary>
    class NMH : Clr {
        public NMH() : base("FILEMODIFIEDTIME", 6, 1, 1) {
        }

        public override object Sh(CNH requester, object[] args) {
            n(args);
            string strURI = Clr.K.SM(args[0], null);
            bool flag = !jj.Yd(strURI);
            if (!flag) {
                throw Nro.X("Function", "The URI is invalid '{0}'.", new object[] { "" });
            }

            strURI = jj.I(strURI);
            IFH uriFifo;
            try {
                uriFifo = new IFH(strURI);
            } catch (Exception) {
                throw Nro.X("Function", "The URI is invalid '{0}'.", new object[] { strURI });
            }

            flag = uriFifo != null && uriFifo.g() && uriFifo.z();
            if (!flag) {
                throw Nro.X("Function", "The URI is invalid '{0}'.", new object[] { strURI });
            }

            long date = uriFifo.e();
            object dt = FH.e(date, false).O();
            return dt;
        }
    }

    class NMv : Clr {
        /// <summary>
        /// The table starts at Monday, so index 0 is Monday and index 6 is Sunday.
        /// </summary>
        private static string[] dayNames = new string[] { "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday", "Sunday" };
        public NMv() : base("DAYNAME", 16, 1, 1) {
        }

        public override object Sh(CNH requester, object[] args) {
            // The result is null when X is true for the argument or when its text is empty.
            // Otherwise an FH is used as it is, and any other value is parsed with Yp.
            bool flag = !X(args[0]) && Clr.K.SM(args[0], null).Length > 0;
            object ret;
            if (!flag) {
                ret = null;
            } else {
                FH date;
                flag = !(args[0] is FH);
                if (!flag) {
                    date = (FH)args[0];
                } else {
                    date = Clr.K.Yp(args[0], new FH());
                }

                // A B() value from 1 to 7 picks dayNames[value - 1], so 1 gives Monday and 6 gives
                // Saturday. A value of 0 takes the other branch and picks dayNames[6], which is
                // Sunday.
                int days = 1;
                int dayofweek = date.B();
                flag = dayofweek < days;
                if (!flag) {
                    ret = dayNames[dayofweek - days];
                } else {
                    ret = dayNames[6 - dayofweek];
                }
            }

            return ret;
        }
    }

    class NMe : Clr {
        public NMe() : base("DAY", 11, 1, 1) {
        }

        public override object Sh(CNH requester, object[] args) {
            n(args);
            bool flag = !X(args[0]);
            object ret;
            if (!flag) {
                ret = null;
            } else {
                FH date = Clr.K.Yp(args[0], new FH());
                ret = date.j();
            }

            return ret;
        }
    }

    class NMj : Clr {
        /// <summary>
        /// DAYOFMONTH holds its own NMe and passes it the same requester and arguments, so its
        /// checks and its result are exactly those of DAY.
        /// </summary>
        private NMe dayFunction;
        public NMj() : base("DAYOFMONTH", 11, 1, 1) {
            dayFunction = new NMe();
        }

        public override object Sh(CNH requester, object[] args) {
            object result = dayFunction.Sh(requester, args);
            return result;
        }
    }

    class NMl : Clr {
        public NMl() : base("DAYOFWEEK", 11, 1, 1) {
        }

        public override object Sh(CNH requester, object[] args) {
            n(args);
            bool flag = !X(args[0]);
            object ret;
            if (!flag) {
                ret = null;
            } else {
                FH date = Clr.K.Yp(args[0], new FH());
                // One is added to B(), so a value of 0 is returned as 1 and a value of 6 as 7.
                ret = date.B() + 1;
            }

            return ret;
        }
    }

    class NMb : Clr {
        public NMb() : base("DAYOFYEAR", 11, 1, 1) {
        }

        public override object Sh(CNH requester, object[] args) {
            n(args);
            bool flag = !X(args[0]);
            object ret;
            if (!flag) {
                ret = null;
            } else {
                FH date = Clr.K.Yp(args[0], new FH());
                ret = date.X();
            }

            return ret;
        }
    }

    class NMr : Clr {
        /// <summary>
        /// Keys are upper-case codes, and several codes share one NMM value; for example, seven
        /// spellings map to YEAR. As in DATE_TRUNC2, the table is filled by a static constructor
        /// before the first instance exists.
        /// </summary>
        private static Nqp<string, NMM> dateParts;
        public NMr() : base("DATE_TRUNC", 6, 1, 2) {
        }

        static NMr() {
            dateParts = new Nqp<string, NMM>();
            dateParts.n("CC", NMM.ORACLE_CENTURY);
            dateParts.n("SCC", NMM.ORACLE_CENTURY);
            dateParts.n("SYYYY", NMM.YEAR);
            dateParts.n("YYYY", NMM.YEAR);
            dateParts.n("YEAR", NMM.YEAR);
            dateParts.n("SYEAR", NMM.YEAR);
            dateParts.n("YYY", NMM.YEAR);
            dateParts.n("YY", NMM.YEAR);
            dateParts.n("Y", NMM.YEAR);
            dateParts.n("Q", NMM.QUARTER);
            dateParts.n("MONTH", NMM.MONTH);
            dateParts.n("MON", NMM.MONTH);
            dateParts.n("MM", NMM.MONTH);
            dateParts.n("RM", NMM.MONTH);
            dateParts.n("WW", NMM.WEEK_OF_YEAR);
            dateParts.n("W", NMM.WEEK_OF_MONTH);
            dateParts.n("DDD", NMM.DAY);
            dateParts.n("DD", NMM.DAY);
            dateParts.n("J", NMM.DAY);
            dateParts.n("DAY", NMM.DAY_OF_WEEK);
            dateParts.n("DY", NMM.DAY_OF_WEEK);
            dateParts.n("D", NMM.DAY_OF_WEEK);
            dateParts.n("HH", NMM.HOUR);
            dateParts.n("HH12", NMM.HOUR);
            dateParts.n("HH24", NMM.HOUR);
            dateParts.n("MI", NMM.MINUTE);
        }

        public override object Sh(CNH requester, object[] args) {
            n(args);
            bool flag = !X(args[0]);
            object ret;
            if (!flag) {
                ret = null;
            } else {
                FH result = Clr.K.Yp(args[0], new FH());
                string dp = null;
                // With only one argument the part defaults to "DD", which takes the DAY case.
                flag = args.Length > 1;
                if (!flag) {
                    dp = "DD";
                } else {
                    dp = Clr.K.SM(args[1], null);
                }

                NMM op = 0;
                // The part text is looked up as given, without changing its case. A code missing
                // from the table leaves op at 0, the same fallback as in DATE_TRUNC2.
                flag = !dateParts.ContainsKey(dp);
                if (!flag) {
                    op = dateParts.n(dp);
                }

                NMM p = op;
                switch(p) {
                    case NMM.ORACLE_CENTURY: {
                        int year = result.K();
                        // Years above 99 move to the first year of their century, counting
                        // centuries from year 1: 2024 gives 2001, 2000 gives 1901, and 1901 stays
                        // 1901. Years up to 99 are kept unchanged.
                        flag = year > 99;
                        if (flag) {
                            int century = (year - 1) / 100;
                            year = century * 100 + 1;
                        }

                        ret = new FH(year, 1, 1, 0, 0, 0);
                        break;
                    }

                    case NMM.YEAR:
                        ret = new FH(result.K(), 1, 1, 0, 0, 0);
                        break;
                    case NMM.QUARTER: {
                        int monthq = result.v();
                        // monthq - (monthq - 1) % 3 steps back to 1, 4, 7 or 10, so 5 gives 4 and
                        // 12 gives 10.
                        ret = new FH(result.K(), monthq - (monthq - 1) % 3, 1, 0, 0, 0);
                        break;
                    }

                    case NMM.MONTH:
                        ret = new FH(result.K(), result.v(), 1, 0, 0, 0);
                        break;
                    case NMM.WEEK_OF_YEAR: {
                        // Goes back to the latest day, on or before the date, that falls on the same
                        // weekday as Jan 1. The shift is never positive, so the date never moves
                        // forward.
                        FH firstDayOfTheYear = new FH(result.K(), 1, 1, 0, 0, 0);
                        // The + 7 keeps the left operand of % non-negative, because C# gives the
                        // remainder the dividend's sign. With B() values of 2 and 5, (2 - 5 + 7) %
                        // 7 = 4, so m receives -4.
                        int diff = -((result.B() - firstDayOfTheYear.B() + 7) % 7);
                        result.m(diff);
                        ret = new FH(result.K(), result.v(), result.j(), 0, 0, 0);
                        break;
                    }

                    case NMM.WEEK_OF_MONTH: {
                        FH firstDayOfTheMonth = new FH(result.K(), result.v(), 1, 0, 0, 0);
                        // The same calculation as WEEK_OF_YEAR, but measured from day 1 of the
                        // value's month instead of from January 1.
                        int diff = -((result.B() - firstDayOfTheMonth.B() + 7) % 7);
                        result.m(diff);
                        ret = new FH(result.K(), result.v(), result.j(), 0, 0, 0);
                        break;
                    }

                    case NMM.DAY:
                        ret = new FH(result.K(), result.v(), result.j(), 0, 0, 0);
                        break;
                    case NMM.DAY_OF_WEEK:
                        // m receives the negated B() value, the same step FDWEEK takes, and the
                        // last three parts are then passed as 0.
                        result.m(-result.B());
                        ret = new FH(result.K(), result.v(), result.j(), 0, 0, 0);
                        break;
                    case NMM.HOUR:
                        ret = new FH(result.K(), result.v(), result.j(), result.aa(), 0, 0);
                        break;
                    case NMM.MINUTE:
                        ret = new FH(result.K(), result.v(), result.j(), result.aa(), result.aW(), 0);
                        break;
                    default:
                        throw Nro.X("Function", Nro.e("Invalid date-part string.", new object[0]), new object[] { });
                }
            }

            return ret;
        }
    }
}
