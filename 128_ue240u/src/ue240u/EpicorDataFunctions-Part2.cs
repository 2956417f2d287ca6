/*
 * Implements a group of date, numeric and string functions, each as a Clr subclass whose Sh method
 * receives the evaluated arguments and returns one value. Every Sh here calls n(args) first and
 * converts its arguments through Clr.K helpers. Unusable input is handled by returning null or 0,
 * or by throwing an error built with Nro.X. The date-returning functions always build a fresh FH
 * from parts read off the parsed input. DATE_TRUNC2 and EXTRACT keep their part-name tables in
 * static dictionaries that are filled once. The name passed to each base constructor is the name
 * NMw registers the class under, and NMp is registered a second time as LAST_DAY.
 */
using System;
using System.Globalization;

namespace ue240u {
	 class NMF : Clr {
        /// <summary>
        /// Maps lower-case part names to NMM values. Several names share one value, so "dayofyear",
        /// "weekday" and "day" all give the same truncation. Because the table is static, one copy
        /// serves every instance.
        /// </summary>
        private static Nqp<string, NMM> dateParts;
        public NMF() : base("DATE_TRUNC2", 6, 2, 3) {
        }

        /// <summary>
        /// A static constructor runs once, before the first instance is created or a static member
        /// is used, so the table is complete before any Sh call.
        /// </summary>
        static NMF() {
            dateParts = new Nqp<string, NMM>();
            dateParts.n("millennium", NMM.MILLENNIUM);
            dateParts.n("century", NMM.CENTURY);
            dateParts.n("decade", NMM.DECADE);
            dateParts.n("year", NMM.YEAR);
            dateParts.n("quarter", NMM.QUARTER);
            dateParts.n("month", NMM.MONTH);
            dateParts.n("week", NMM.WEEK);
            dateParts.n("dayofyear", NMM.DAY);
            dateParts.n("weekday", NMM.DAY);
            dateParts.n("day", NMM.DAY);
            dateParts.n("hour", NMM.HOUR);
            dateParts.n("minute", NMM.MINUTE);
            dateParts.n("second", NMM.SECOND);
        }

        /// <summary>
        /// DATE_TRUNC2 takes the part name in args[0], the value in args[1] and, optionally, the
        /// name of the week's first day in args[2]. The part name is checked before the value, so a
        /// missing part throws even when the value alone would have given null.
        /// </summary>
        public override object Sh(CNH requester, object[] args) {
            n(args);
            // Because && short-circuits, SM is called only when X is false for args[0]. An empty
            // part name is rejected the same way as a missing one.
            bool flag = !X(args[0]) && Clr.K.SM(args[0], null).Length > 0;
            if (!flag) {
                throw Nro.X("Function", Nro.e("The date part cannot be null.", new object[0]), new object[] { });
            }

            flag = !X(args[1]);
            object result2;
            if (!flag) {
                result2 = null;
            } else {
                // The names "sunday" through "saturday" map to offsets 0 through 6. The offset
                // stays 0 when there is no third argument, when X is true for it, or when the text
                // matches none of the seven names.
                int weekDayOffset = 0;
                flag = args.Length <= 2 || X(args[2]);
                if (!flag) {
                    string weekStartDay = Clr.K.SM(args[2], null);
                    flag = !jj.lE(weekStartDay, "sunday");
                    if (!flag) {
                        weekDayOffset = 0;
                    } else {
                        flag = !jj.lE(weekStartDay, "monday");
                        if (!flag) {
                            weekDayOffset = 1;
                        } else {
                            flag = !jj.lE(weekStartDay, "tuesday");
                            if (!flag) {
                                weekDayOffset = 2;
                            } else {
                                flag = !jj.lE(weekStartDay, "wednesday");
                                if (!flag) {
                                    weekDayOffset = 3;
                                } else {
                                    flag = !jj.lE(weekStartDay, "thursday");
                                    if (!flag) {
                                        weekDayOffset = 4;
                                    } else {
                                        flag = !jj.lE(weekStartDay, "friday");
                                        if (!flag) {
                                            weekDayOffset = 5;
                                        } else {
                                            flag =  jj.lE(weekStartDay, "saturday");
                                            if (flag) {
                                                weekDayOffset = 6;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                FH result = Clr.K.Yp(args[1], new FH());
                NMM datePart = 0;
                // The text is lower-cased so it can match the lower-case keys. A name that is not
                // in the table leaves datePart at 0. The switch then takes whichever case has that
                // numeric value, or falls to the default, which throws.
                string datePartString = Clr.K.SM(args[0], null).ToLower();
                flag =  !dateParts.ContainsKey(datePartString);
                if (!flag) {
                    datePart = dateParts.n(datePartString.ToLower());
                }

                NMM p0 = datePart;
                switch (p0) {
                    case NMM.MILLENNIUM: {
                        // Integer division drops the last three digits, so 1987 gives 1000, and
                        // the result is day 1 of month 1 for that value. CENTURY and DECADE below
                        // do the same with 100 and 10, so 1987 gives 1900 and 1980.
                        int year = 1000 * (result.K() / 1000);
                        result2 = new FH(year, 1, 1);
                        break;
                    }

                    case NMM.CENTURY: {
                        int year = 100 * (result.K() / 100);
                        result2 = new FH(year, 1, 1);
                        break;
                    }

                    case NMM.DECADE: {
                        int year = 10 * (result.K() / 10);
                        result2 = new FH(year, 1, 1);
                        break;
                    }

                    case NMM.YEAR:
                        result2 = new FH(result.K(), 1, 1);
                        break;

                    case NMM.QUARTER: {
                        // (v() - 1) / 3 gives a quarter index from 0 to 3 for values 1 to 12. For
                        // 8 the index is 2, and 2 * 3 + 1 = 7 is the first month of that group.
                        int month = (result.v() - 1) / 3;
                        result2 = new FH(result.K(), month * 3 + 1, 1);
                        break;
                    }

                    case NMM.MONTH:
                        result2 = new FH(result.K(), result.v(), 1);
                        break;

                    case NMM.WEEK: {
                        // diff is the number of days back to the chosen week start. With B() at 3
                        // and an offset of 1 it is 2, and equal values give 0. With B() at 0 and
                        // an offset of 1 it is 0 - 1 + 7 = 6. Since diff is never negative, m
                        // always gets zero or a negative count.
                        int day = result.B();
                        int diff = 0;
                        flag = day <= weekDayOffset;
                        if (!flag) {
                            diff = day - weekDayOffset;
                        } else {
                            flag = !(day < weekDayOffset);

                            if (!flag) {
                                diff = day - weekDayOffset + 7;
                            }
                        }

                        // The new FH is built from only three parts before m receives -diff, so
                        // the time of day is left out of the week result.
                        FH monthTrunc = new FH(result.K(), result.v(), result.j());
                        monthTrunc.m(-diff);
                        result2 = monthTrunc;
                        break;
                    }

                    case NMM.DAY:
                        result2 = new FH(result.K(), result.v(), result.j());
                        break;
                    case NMM.HOUR:
                        // HOUR and MINUTE copy the parts up to the named unit and pass 0 for the
                        // rest. SECOND copies all six parts.
                        result2 = new FH(result.K(), result.v(), result.j(), result.aa(), 0, 0);
                        break;
                    case NMM.MINUTE:
                        result2 = new FH(result.K(), result.v(), result.j(), result.aa(), result.aW(), 0);
                        break;
                    case NMM.SECOND:
                        result2 = new FH(result.K(), result.v(), result.j(), result.aa(), result.aW(), result.aO());
                        break;
                    default:
                        throw Nro.X("Function", Nro.e("Invalid date-part string.", new object[0]), new object[] { });
                }
            }

            return result2;
        }
    }

	 /// <summary>
	 /// FDMONTH returns day 1 for the parts read from args[0]. When args[1] is given, its integer
	 /// is first passed to v, before K() and v() are read.
	 /// </summary>
	 class NMs : Clr {
        public NMs() : base("FDMONTH", 5, 1, 2) {
        }

        public override object Sh(CNH requester, object[] args) {
            n(args);
            FH result = Clr.K.Yp(args[0], FH.a());
            bool flag = args.Length < 2;
            if (!flag) {
                int q0 = Clr.K.SJ(args[1], 0);
                result.v(q0);
            }

            object result2 = new FH(result.K(), result.v(), 1);
            return result2;
        }
    }

	 /// <summary>
	 /// FDQUARTER multiplies the optional integer in args[1] by 3 before passing it to v, so 1
	 /// becomes 3 and 2 becomes 6.
	 /// </summary>
	 class NMD : Clr {
        public NMD() : base("FDQUARTER", 5, 1, 2) {
        }

        public override object Sh(CNH requester, object[] args) {
            n(args);
            FH result = Clr.K.Yp(args[0], FH.a());
            bool flag = args.Length < 2;
            if (!flag) {
                int q0 = Clr.K.SJ(args[1], 0);
                result.v(q0 * 3);
            }

            // The value passed is -((v() - 1) % 3). This is 0 for 7, -1 for 8 and -2 for 9, and
            // adding each to its own value gives 7 every time. Values 10 to 12 likewise give 10.
            // The day-1 FH is built only after this call.
            result.v(-1 * ((result.v() - 1) % 3));
            object result2 = new FH(result.K(), result.v(), 1);
            return result2;
        }
    }

	 class NMg : Clr {
        public NMg() : base("FDWEEK", 5, 1, 2) {
        }

        public override object Sh(CNH requester, object[] args) {
            n(args);
            FH result = Clr.K.Yp(args[0], FH.a());
            // m is called with the negated B() value before the optional week count is applied.
            // The count is multiplied by 7, so 2 gives 14 and -1 gives -7.
            result.m(-result.B());
            bool flag = args.Length < 2;
            if (!flag) {
                int weeks = Clr.K.SJ(args[1], 0);
                result.m(7 * weeks);
            }

            // Only three parts go into the returned FH, so any time of day is dropped.
            object result2 = new FH(result.K(), result.v(), result.j());
            return result2;
        }
    }

	 class NMY : Clr {
        public NMY() : base("DEGREES", 8, 1, 1) {
        }

        public override object Sh(CNH requester, object[] args) {
            n(args);
            bool flag = !X(args[0]);
            object ret;
            if (!flag) {
                ret = null;
            } else {
                double r = Clr.K.SZ(args[0], 0d);
                // 180 / Math.PI is computed in double because Math.PI is a double, so no integer
                // division takes place. An input of Math.PI gives 180.
                ret = r * (180 / Math.PI);
            }

            return ret;
        }
    }

	 class NMx : Clr {
        public NMx() : base("ENDSWITH", 11, 2, 2) {
        }

        public override object Sh(CNH requester, object[] args) {
            n(args);
            // When X is true for either argument the result is 0 rather than null, unlike the date
            // and numeric functions in this group.
            bool flag = !X(args[0]) && !X(args[1]);
            object ret;
            if (!flag) {
                ret = 0;
            } else {
                string v1 = Clr.K.SM(args[0], "");
                string v2 = Clr.K.SM(args[1], "");
                // The result is the integer 1 or 0, not a bool. The comparison ignores case under
                // the current culture. An empty second string counts as the ending of any string,
                // which gives 1.
                ret = v1.EndsWith(v2, StringComparison.CurrentCultureIgnoreCase) ? 1 : 0;
            }

            return ret;
        }
    }

	 /// <summary>
	 /// EOMONTH, also registered as LAST_DAY, takes the start date in args[0] and an optional
	 /// number of months to add in args[1]. It returns null only when X is true for args[0]; every
	 /// other problem throws.
	 /// </summary>
	 class NMp : Clr {
        public NMp() : base("EOMONTH", 5, 1, 2) {
        }

        public override object Sh(CNH requester, object[] args) {
            n(args);
            bool flag = !X(args[0]);
            object ret;
            if (!flag) {
                ret = null;
            } else {
                string v0 = Clr.K.SM(args[0], null);
                string v1 = "";
                flag = args.Length <= 1;
                if (!flag) {
                    v1 = Clr.K.SM(args[1], null);
                }

                int monthsToAdd = 0;
                FH val0;
                // Empty start text throws the same message as a parse failure, and any exception
                // from Yp is replaced with that message.
                flag = v0 != null && v0.Length > 0;
                if (!flag) {
                    throw Nro.X("Function", Nro.e("The value for start_date is not a valid date.", new object[0]), new object[] { });
                }

                try {
                    val0 = Clr.K.Yp(v0, new FH(0L));
                } catch (Exception) {
                    throw Nro.X("Function", Nro.e("The value for start_date is not a valid date.", new object[0]), new object[] { });
                }

                // Null or empty month text keeps monthsToAdd at 0. Only non-empty text goes
                // through SJ, and any exception from SJ becomes the month_to_add message.
                flag = v1 == null || !(v1.Length > 0);
                if (!flag) {
                    try {
                        monthsToAdd = Clr.K.SJ(v1, 0);
                    } catch (Exception) {
                        throw Nro.X("Function", Nro.e("The value for month_to_add must be an integer.", new object[0]), new object[] { });
                    }
                }

                // The order of calls matters here. v receives monthsToAdd + 1 before K() and v()
                // are read for the day-1 FH. m receives -1 only after that FH exists, so the
                // result is one day before that day 1.
                val0.v(monthsToAdd + 1);
                FH endOfMonth = new FH(val0.K(), val0.v(), 1);
                endOfMonth.m(-1);
                ret = endOfMonth;
            }

            return ret;
        }
    }

	 /// <summary>
	 /// EXP: the input is converted to double, so it keeps full precision before the power is taken.
	 /// </summary>
	 class NMq : Clr {
        public NMq() : base("EXP", 8, 1, 1) {
        }

        public override object Sh(CNH requester, object[] args) {
            n(args);
            bool flag = !X(args[0]);
            object ret;
            if (!flag) {
                ret = null;
            } else {
                // Math.Pow(Math.E, x) raises e to the power x. An input of 0 gives 1, and an input
                // of 1 gives about 2.718.
                double quantity = Clr.K.SZ(args[0], 1.0);
                ret = Math.Pow(Math.E, quantity);
            }

            return ret;
        }
    }

	 class NMu : Clr {
        /// <summary>
        /// Only six part names are accepted, fewer than the DATE_TRUNC2 table holds. They are
        /// matched against the lower-cased text.
        /// </summary>
        private static Nqp<string, NMM> dateParts;
        public NMu() : base("EXTRACT", 11, 2, 2) {
        }

        static NMu() {
            dateParts = new Nqp<string, NMM>();
            dateParts.n("year", NMM.YEAR);
            dateParts.n("month", NMM.MONTH);
            dateParts.n("day", NMM.DAY);
            dateParts.n("hour", NMM.HOUR);
            dateParts.n("minute", NMM.MINUTE);
            dateParts.n("second", NMM.SECOND);
        }

        public override object Sh(CNH requester, object[] args) {
            n(args);
            // The part name must be present and non-empty before the value is examined at all.
            bool flag = !X(args[0]) && Clr.K.SM(args[0], null).Length > 0;
            if (!flag) {
                throw Nro.X("Function", Nro.e("The date part cannot be null.", new object[0]), new object[] { });
            }

            string datePartString = Clr.K.SM(args[0], null).ToLower();
            flag = !X(args[1]);
            object ret;
            if (!flag) {
                ret = null;
            } else {
                FH val;
                // An FH argument is used as it is. Any other value is turned into text, and text
                // for which jj.Yd is false returns null before any part check.
                flag = !(args[1] is FH);
                if (!flag) {
                    val = (FH)args[1];
                } else {
                    string value = Clr.K.SM(args[1], null);
                    flag = !jj.Yd(value);
                    if (!flag) {
                        ret = null;
                        return ret;
                    }

                    val = Clr.K.Yp(value, new FH());
                }

                // The part name is validated only at this point. So when X is true for the value,
                // the result is null even if the part name is unsupported.
                flag = !dateParts.ContainsKey(datePartString);
                NMM datePart;
                if (!flag) {
                    datePart = dateParts.n(datePartString);
                } else {
                    // The rejected, lower-cased name is placed into the message as its {0}
                    // argument.
                    throw Nro.X("Function", Nro.e("The parameter \'{0}\' is not supported!", new object[] { datePartString }), new object[] { });
                }

                NMM p0 = datePart;
                switch (p0) {
                    case NMM.YEAR:
                        ret = val.K();
                        break;
                    case NMM.MONTH:
                        ret = val.v();
                        break;
                    case NMM.DAY:
                        ret = val.j();
                        break;
                    case NMM.HOUR:
                        ret = val.aa();
                        break;
                    case NMM.MINUTE:
                        ret = val.aW();
                        break;
                    case NMM.SECOND:
                        ret = val.aO();
                        break;
                    default:
                        throw Nro.X("Function", Nro.e("Invalid date-part string.", new object[0]), new object[] { });
                }
            }

            return ret;
        }
    }

	 class Nrt : Clr {
        public Nrt() : base("FLOOR", 11, 1, 1) {
        }

        public override object Sh(CNH requester, object[] args) {
            n(args);
            bool flag = !X(args[0]);
            object ret;
            if (!flag) {
                ret = null;
            } else {
                double value = Clr.K.SZ(args[0], 0d);
                // Math.Floor rounds toward negative infinity, so -2.5 gives -3 and 2.5 gives 2.
                // The double result is then passed through SJ with 0 as its second argument.
                ret = Clr.K.SJ((object)Math.Floor(value), 0);
            }

            return ret;
        }
    }

	 /// <summary>
	 /// With two arguments FORMAT takes (value, format). With three it takes (value, inputFormat,
	 /// format), so the meaning of args[1] depends on the argument count.
	 /// </summary>
	 class NrC : Clr {
        public NrC() : base("FORMAT", 16, 2, 3) {
        }

        public override object Sh(CNH requester, object[] args) {
            n(args);
            object value = args[0];
            bool flag = !X(value);
            object ret;
            if (!flag) {
                ret = null;
            } else {
                string format = null;
                string inputFormat = null;
                flag = args.Length > 2;
                if (flag) {
                    inputFormat = Clr.K.SM(args[1], null);
                    format = Clr.K.SM(args[2], null);
                } else {
                    format = Clr.K.SM(args[1], null);
                }

                // A string is first tried as a date. It is parsed with FH.f when an input format
                // is given and with FH.t otherwise. Any exception is swallowed, and the string
                // then goes on to the numeric path below.
                flag = value is string;
                if (flag) {
                    try {
                        FH date;
                        flag = inputFormat == null;
                        if (!flag) {
                            date = FH.f((string)value, inputFormat);
                        } else {
                            date = FH.t((string)value);
                        }

                        ret = date.pA(format);
                        return ret;
                    } catch (Exception) {
                    }
                } else {
                    // An FH is formatted directly with pA and never reaches the numeric path.
                    flag = value is FH;
                    if (flag) {
                        ret = ((FH)value).pA(format);
                        return ret;
                    }
                }

                // Other values, and strings that failed as dates, are parsed as decimal with
                // NumberStyles.Any under the invariant culture. They are printed with
                // number.ToString(format) in the current culture, so "12.5" with "0.00" becomes
                // 12.50 with the current decimal separator. Text that does not parse as a number
                // is returned unchanged.
                string text = value.ToString();
                decimal number;
                flag = decimal.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out number);
                if (flag) {
                    ret = number.ToString(format);
                } else {
                    ret = value;
                }
            }

            return ret;
        }
    }
}
