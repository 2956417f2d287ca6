namespace dbo220V
{
    /// <summary>
    /// BigQuery function translation
    /// </summary>
    internal class aZR
    {
        /// <summary>
        /// Used by CastAs and most branches: Gi gives an argument's text, hL is used when a
        /// constant is returned as is in TranslateCast, and PX renders the node that EXPR builds.
        /// </summary>
        private wvn converter; //expression handler and converter
        /// <summary>
        /// QK runs on the raw type name before TranslateCast compares it with names such as INT64
        /// and STRING, so those comparisons see the mapped name.
        /// </summary>
        private be typeMap;

        public aZR(wvn expressionConverter, be typeMapper)
        {
            converter = expressionConverter;
            typeMap = typeMapper;
        }

        /// <summary>
        /// typeName is placed verbatim after AS, so callers must pass BigQuery type names; if
        /// converter.Gi yields col, CastAs(node, "INT64") gives CAST(col AS INT64).
        /// </summary>
        private string CastAs(wbl node, string typeName)
        {
            return "CAST(" + converter.Gi(node) + " AS " + typeName + ")";
        }

        private string Extract(string datePart, wbl node, string weekStartingDay)
        {
            // Normalizes the part first and then applies the optional week start, so year on
            // column d gives EXTRACT(YEAR FROM CAST(d AS DATETIME)). With WEEK and a start day,
            // that gives EXTRACT(WEEK(MONDAY) FROM ...). Single-argument callers pass null, which
            // keeps a plain WEEK.
            var text_builder = new kop();
            text_builder.nC("EXTRACT(");
            var formatted_part = NormalizeDatePart(datePart);
            text_builder.nC(WithWeekStart(formatted_part, weekStartingDay)).nC(" FROM ");
            text_builder.nC(CastAs(node, "DATETIME"));
            text_builder.nC(")");
            return text_builder.ToString();
        }

        /// <summary>
        /// Used only on the DATEADD, DATEDIFF and DATE_TRUNC2 paths, where a weekday or day-of-year
        /// unit counts in whole days. For example, DATEADD(dw, 2, x) adds 2 DAY. The DATEPART and
        /// EXTRACT paths skip this step.
        /// </summary>
        private string ToArithmeticDatePart(string datePart)
        {
            //google uses DAY for DAYOFWEEK and DAYOFYEAR
            if (datePart.Equals("DAYOFWEEK"))
            {
                return "DAY";
            }
            else if (datePart.Equals("DAYOFYEAR"))
            {
                return "DAY";
            }
            //all others match up exactly
            else
            {
                return datePart;
            }
        }

        //convert WEEK date part to the WEEK(day) form if a week starting day is given
        private string WithWeekStart(string datePart, string weekStartingDay)
        {
            // The day is appended only when the part is exactly WEEK and Uv.QK(weekStartingDay) is
            // false; for example, WEEK with MONDAY gives WEEK(MONDAY). Every other part is
            // returned as is, whatever the day.
            return datePart.Equals("WEEK") && !Uv.QK(weekStartingDay) ? "WEEK(" + weekStartingDay + ")" : datePart;
        }

        /// <summary>
        /// Builds the BigQuery form of the CAST() function
        /// </summary>
        private string TranslateCast(wRs function)
        {
            // A constant first argument is folded into a BigQuery literal when its kind and the
            // target type allow it. Every other case reaches the generic CastAs at the end.
            wbw<wbl> args = function.j();

            //verify format
            if (args.p() < 2) { throw new lj("GoogleBigQuery", "CAST function requires two parameters"); }

            // The target type is read from the second argument's dV() value.
            string typeName = args.PP(1).dV().N("");
            // Map any known type names to valid BigQuery types.
            typeName = typeMap.QK(typeName);

            // Folding happens only when dQ() is true for the first argument. A value kind with no
            // case in the switch falls through to the generic CAST below.
            if (args.PP(0).dQ())
            {
                var value = args.PP(0).dV();
                switch (value.k())
                {
                    case wvU.m:
                        // A wvU.m constant becomes the NULL keyword whatever the target type.
                        return "NULL";
                    case wvU.a:
                        // Casting a boolean to a boolean just needs to return the boolean.
                        if (typeName.Equals("BOOL")) { return converter.hL(new wvF(value)); }
                        else if (typeName.Equals("INT64"))
                        {
                            // A true value cast to INT64 gives 1, and false gives 0.
                            var flag = value.w(false);
                            return flag ? "1" : "0";
                        }
                        else { throw new lj("BigQuery", "Unsupported CAST from BOOL to " + typeName); }
                    case wvU.b:
                        if (typeName.Equals("STRING")) { return converter.hL(new wvF(value)); }
                        else if (typeName.Equals("INT64"))
                        {
                            var number = value.k(0d);
                            // The (int) cast truncates toward zero, so if value.k(0d) returns 3.7
                            // the output is 3.
                            return (int)number + "";
                        }
                        else if (typeName.Equals("FLOAT64"))
                        {
                            var number = value.k(0d);
                            return number + "";
                        }
                        else if (typeName.Equals("NUMERIC"))
                        {
                            var number = value.k(0d);
                            // NUMERIC keeps the number inside a quoted literal; 2.5 gives NUMERIC
                            // '2.5'.
                            return "NUMERIC '" + number + "'";
                        }
                        else if (typeName.Equals("BOOL"))
                        {
                            var flag = value.w(false);
                            return flag ? "TRUE" : "FALSE";
                        }
                        else if (typeName.Equals("DATE"))
                        {
                            var date = value.U(null);
                            // Only DATE passes the yyyy-MM-dd pattern to FJ; the TIME, DATETIME
                            // and TIMESTAMP branches pass an empty pattern.
                            return "DATE '" + date.FJ("yyyy-MM-dd") + "'";
                        }
                        else if (typeName.Equals("TIME"))
                        {
                            var date = value.U(null);
                            return "TIME '" + date.FJ("") + "'";
                        }
                        else if (typeName.Equals("DATETIME"))
                        {
                            var date = value.U(null);
                            return "DATETIME '" + date.FJ("") + "'";
                        }
                        else if (typeName.Equals("TIMESTAMP"))
                        {
                            var date = value.U(null);
                            return "TIMESTAMP '" + date.FJ("") + "'";
                        }
                        // A target type not matched in this case leaves the switch and reaches the
                        // generic CastAs at the end.
                        break;
                    case wvU.d:
                        if (typeName.Equals("INT64"))
                        {
                            var number = value.k(0d);
                            // Truncates like the branch above; for example, 9.9 gives 9.
                            return (int)number + "";
                        }
                        if (typeName.Equals("FLOAT64"))
                        {
                            var number = value.k(0d);
                            // Unlike the wvU.b branch, FLOAT64 keeps an explicit CAST around the
                            // number instead of a bare literal.
                            return "CAST(" + number + " AS FLOAT64)";
                        }
                        else if (typeName.Equals("NUMERIC"))
                        {
                            var number = value.k(0d);
                            return "NUMERIC '" + number + "'";
                        }
                        else if (typeName.Equals("BOOL"))
                        {
                            var number = value.k(0d);
                            // Zero gives FALSE and any other value gives TRUE, so 0.5 gives TRUE.
                            return number == 0d ? "FALSE" : "TRUE";
                        }
                        else if (typeName.Equals("STRING"))
                        {
                            string text = value.N(null);
                            // Uv.Qx on the constant's text picks between value.t(0) and
                            // value.k(0d); the chosen value is wrapped in single quotes either
                            // way.
                            if (Uv.Qx(text)) { return "'" + value.t(0) + "'"; }
                            else { return "'" + value.k(0d) + "'"; }
                        }
                        else { throw new lj("BigQuery", "Unsupported CAST from number to " + typeName); }
                    case wvU.e:
                        if (typeName.Equals("STRING"))
                        {
                            var date = value.U(null);
                            // Unlike the other targets, STRING returns date.ToString() with no
                            // quotes and no literal prefix.
                            return date.ToString();
                        }
                        else if (typeName.Equals("DATE"))
                        {
                            var date = value.U(null);
                            return "DATE '" + date.FJ("yyyy-MM-dd") + "'";
                        }
                        else if (typeName.Equals("TIME"))
                        {
                            var date = value.U(null);
                            return "TIME '" + date.FJ("") + "'";
                        }
                        else if (typeName.Equals("DATETIME"))
                        {
                            var date = value.U(null);
                            return "DATETIME '" + date.FJ("") + "'";
                        }
                        else if (typeName.Equals("TIMESTAMP"))
                        {
                            var date = value.U(null);
                            return "TIMESTAMP '" + date.FJ("") + "'";
                        }
                        else { throw new lj("BigQuery", "Unsupported CAST from datetime to " + typeName); }
                }
            }
            // Non-constant arguments, and constants not folded above, become CAST(<text> AS
            // typeName) with the mapped name.
            return CastAs(args.PP(0), typeName);
        }

        private string TranslateConcat(wRs function)
        {
            // Arguments are emitted in order inside one CONCAT call, separated by ", "; when
            // args.p() is 0 the result is CONCAT().
            wbw<wbl> args = function.j();

            //constants that are not strings are quoted,
            //string constants go through the converter,
            //all other nodes are cast to STRING
            kop text_builder = new kop();
            text_builder.nC("CONCAT(");
            for (int i = 0; i < args.p(); i++)
            {
                //skip comma the first time through
                if (i > 0) { text_builder.nC(", "); }

                wbl arg = args.PP(i);
                // Only wvF nodes are checked for their constant kind; every other node goes
                // through CastAs with STRING.
                if (arg is wvF)
                {
                    wvl constant = arg.dV();
                    if (constant.k() != wvU.b)
                    {
                        //quote non-string constants
                        text_builder.nC("'");
                        // The constant's N(null) text is placed between single quotes, so a
                        // constant whose text is 42 gives '42'.
                        text_builder.nC(constant.N(null));
                        text_builder.nC("'");
                    }
                    else
                    {
                        //string constants are converted as is
                        text_builder.nC(converter.Gi(arg));
                    }
                }
                else //wrap nodes
                {
                    text_builder.nC(CastAs(arg, "STRING"));
                }
            }
            text_builder.nC(")");

            string ar_fn_text = text_builder.ToString();
            return ar_fn_text;
        }

        /// <summary>
        /// EXPR() takes one operator argument and two operands
        /// and converts them into a binary expression.
        /// </summary>
        public string M(wRs function)
        {
            // The call is rejected unless args.p() is 3 and the first argument is a wvF. The
            // operator text goes through woZ.y, and the result forms a wjs node with the second
            // and third arguments. The SQL text is whatever converter.PX returns for that node.
            wbw<wbl> args = function.j();

            if (args.p() != 3) { throw new lj("GoogleBigQuery", "EXPR function requires one parameter"); }
            if (!(args.PP(0) is wvF)) { throw new lj("GoogleBigQuery", "EXPR function operator must be constant"); }

            string operatorName = args.PP(0).dV().N(null);
            // Convert the function name to an operator.
            wjw j_op = woZ.y(operatorName);
            wjs expr_node = new wjs(j_op, args.PP(1), args.PP(2));
            return converter.PX(expr_node);
        }

        public string A(wjs node)
        {
            // Produces CONCAT(CAST(<l> AS STRING), CAST(<U> AS STRING)), with node.l() first and
            // node.U() second.
            kop ar_fn_text = new kop();

            ar_fn_text.nC("CONCAT(");

            //cast both args to strings
            ar_fn_text.nC(CastAs(node.l(), "STRING"));
            ar_fn_text.nC(", ").nC(CastAs(node.U(), "STRING"));

            ar_fn_text.nC(")");

            return ar_fn_text.ToString();
        }


        public string I(wRs function)
        {
            // Matching ignores case because the name is lower-cased once here. Branches that
            // return directly, such as expr, skip the builder; all others return the builder's
            // text at the end.
            string cFuncName = function.x().ToLower();
            wbw<wbl> aFnArgs = function.j();
            kop text_builder = new kop();

            // The function name itself is the date part, so dayofmonth normalizes to DAY and
            // yields EXTRACT(DAY FROM CAST(x AS DATETIME)); no week start is passed.
            if (cFuncName.Equals("year") || cFuncName.Equals("isoyear") || cFuncName.Equals("dayofyear") ||
                cFuncName.Equals("quarter") || cFuncName.Equals("month") || cFuncName.Equals("dayofmonth") ||
                cFuncName.Equals("week") || cFuncName.Equals("isoweek") || cFuncName.Equals("dayofweek") ||
                cFuncName.Equals("day") || cFuncName.Equals("hour") || cFuncName.Equals("minute") || cFuncName.Equals("second"))
            {
                if (aFnArgs.p() != 1)
                {
                    throw new lj("GoogleBigQuery", "Date function " + cFuncName + " requires 1 parameter");
                }
                text_builder.nC(Extract(cFuncName, aFnArgs.PP(0), null));
            }
            else if (cFuncName.Equals("dateadd"))
            {
                if (aFnArgs.p() != 3)
                {
                    throw new lj("GoogleBigQuery", "DATEADD function requires two parameters");
                }
                // Arguments are part, amount, date: DATEADD(dd, 3, d) gives DATETIME_ADD(CAST(d AS
                // DATETIME), INTERVAL CAST(3 AS INT64) DAY). Because of ToArithmeticDatePart, dw
                // and dy also add days.
                text_builder.nC("DATETIME_ADD(");
                text_builder.nC(CastAs(aFnArgs.PP(2), "DATETIME"));
                text_builder.nC(", INTERVAL ").nC(CastAs(aFnArgs.PP(1), "INT64"));
                text_builder.nC(" ").nC(ToArithmeticDatePart(NormalizeDatePart(GetDatePartText(aFnArgs.PP(0)))));
                text_builder.nC(")");
            }
            else if (cFuncName.Equals("datediff"))
            {
                if (aFnArgs.p() != 3 && aFnArgs.p() != 4)
                {
                    throw new lj("GoogleBigQuery", "DATEDIFF function requires three or four parameters");
                }
                // The third argument comes first because DATETIME_DIFF subtracts its second
                // argument from its first. DATEDIFF(day, a, b) therefore gives
                // DATETIME_DIFF(CAST(b AS DATETIME), CAST(a AS DATETIME), DAY), which is b minus
                // a.
                text_builder.nC("DATETIME_DIFF(");
                text_builder.nC(CastAs(aFnArgs.PP(2), "DATETIME"));
                text_builder.nC(", ").nC(CastAs(aFnArgs.PP(1), "DATETIME"));

                // Handle the optional parameter to DATEDIFF
                string cWeekStartingDayOfWeek = aFnArgs.p() == 4 ? aFnArgs.PP(3).dV().N("") : null;
                // The optional fourth argument changes the output only when the part normalizes to
                // WEEK, for example WEEK(SUNDAY), as WithWeekStart allows.
                string cSQLFunction = ToArithmeticDatePart(NormalizeDatePart(GetDatePartText(aFnArgs.PP(0))));
                text_builder.nC(", ");
                text_builder.nC(WithWeekStart(cSQLFunction, cWeekStartingDayOfWeek));
                text_builder.nC(")");
            }
            else if (cFuncName.Equals("date_trunc2"))
            {
                if (aFnArgs.p() != 2 && aFnArgs.p() != 3)
                {
                    throw new lj("GoogleBigQuery", "DATE_TRUNC2 function requires two parameters");
                }
                // Handle the optional parameter to DATE_TRUNC2
                string cWeekStartingDayOfWeek = aFnArgs.p() == 3 ? aFnArgs.PP(2).dV().N("") : null;
                // Part handling matches DATEDIFF: the optional third argument names the week
                // start, and DAYOFWEEK and DAYOFYEAR truncate to DAY.
                string cSQLFunction = ToArithmeticDatePart(NormalizeDatePart(GetDatePartText(aFnArgs.PP(0))));

                text_builder.nC("DATETIME_TRUNC(");
                text_builder.nC(CastAs(aFnArgs.PP(1), "DATETIME"));
                text_builder.nC(", ").nC(WithWeekStart(cSQLFunction, cWeekStartingDayOfWeek));
                text_builder.nC(")");
            }
            else if (cFuncName.Equals("datename"))
            {
                if (aFnArgs.p() != 2) { throw new lj("GoogleBigQuery", "DATENAME function requires two parameters"); }

                // Every unit NormalizeDatePart can return has a pattern below, and unknown parts
                // have already thrown there, so cPattern is never left empty.
                string cDateTimeUnit = NormalizeDatePart(GetDatePartText(aFnArgs.PP(0)));
                string cPattern = "";
                if (cDateTimeUnit.Equals("YEAR")) { cPattern = "%Y"; }
                else if (cDateTimeUnit.Equals("QUARTER")) { cPattern = "%Q"; }
                else if (cDateTimeUnit.Equals("MONTH")) { cPattern = "%B"; }
                else if (cDateTimeUnit.Equals("DAYOFYEAR")) { cPattern = "%j"; }
                else if (cDateTimeUnit.Equals("DAY")) { cPattern = "%d"; }
                else if (cDateTimeUnit.Equals("WEEK")) { cPattern = "%W"; }
                else if (cDateTimeUnit.Equals("DAYOFWEEK")) { cPattern = "%A"; }
                else if (cDateTimeUnit.Equals("HOUR")) { cPattern = "%H"; }
                else if (cDateTimeUnit.Equals("MINUTE")) { cPattern = "%M"; }
                else if (cDateTimeUnit.Equals("SECOND")) { cPattern = "%S"; }
                else if (cDateTimeUnit.Equals("MILLISECOND")) { cPattern = "%E3S"; }
                else if (cDateTimeUnit.Equals("MICROSECOND")) { cPattern = "%E6S"; }
                else if (cDateTimeUnit.Equals("ISOWEEK")) { cPattern = "%V"; }
                else if (cDateTimeUnit.Equals("ISOYEAR")) { cPattern = "%G"; }

                // LTRIM with '0' strips leading zeros, so day 05 gives 5 and hour 07 gives 7. The
                // expression is emitted twice, so the argument's text appears twice in the output.
                string cExpression = "LTRIM(FORMAT_DATETIME('" + cPattern + "', " + CastAs(aFnArgs.PP(1), "DATETIME") + "), '0')";

                // Google does not check if the length is 0 or not, so we need to do that.
                text_builder.nC("(CASE WHEN ");
                // For an all-zero value such as hour 00, LTRIM leaves an empty string, and the
                // CASE turns it into '0'.
                text_builder.nC(cExpression);
                text_builder.nC(" = '' THEN '0' ELSE ");
                text_builder.nC(cExpression);
                text_builder.nC(" END)");
            }
            else if (cFuncName.Equals("datepart"))
            {
                if (aFnArgs.p() != 2 && aFnArgs.p() != 3) { throw new lj("GoogleBigQuery", "DATEPART function requires two or three parameters"); }

                string cWeekStartingDayOfWeek = aFnArgs.p() == 3 ? aFnArgs.PP(2).dV().N("") : null;
                // Unlike DATEADD and DATEDIFF, this part skips ToArithmeticDatePart, so DAYOFWEEK
                // and DAYOFYEAR stay as EXTRACT parts; Extract does the normalizing and takes the
                // optional third argument as week start.
                string cDatePart = GetDatePartText(aFnArgs.PP(0));
                text_builder.nC(Extract(cDatePart, aFnArgs.PP(1), cWeekStartingDayOfWeek));
            }
            else if (cFuncName.Equals("date_diff") || cFuncName.Equals("datetime_diff") || cFuncName.Equals("timestamp_diff"))
            {
                if (aFnArgs.p() != 3) { throw new lj("GoogleBigQuery", cFuncName.ToUpper() + " function requires three parameters"); }

                // These names pass through in lower case with their arguments in the given order.
                // The third argument is emitted as GetDatePartText returns it, without
                // NormalizeDatePart, so aliases such as dd are not rewritten.
                text_builder.nC(cFuncName);
                text_builder.nC("(");
                text_builder.nC(converter.Gi(aFnArgs.PP(0)));
                text_builder.nC(",");
                text_builder.nC(converter.Gi(aFnArgs.PP(1)));
                text_builder.nC(",");
                text_builder.nC(GetDatePartText(aFnArgs.PP(2)));
                text_builder.nC(")");
            }
            else if (cFuncName.Equals("date_trunc") || cFuncName.Equals("datetime_trunc") || cFuncName.Equals("timestamp_trunc"))
            {
                if (aFnArgs.p() != 2) { throw new lj("GoogleBigQuery", cFuncName.ToUpper() + " function requires two parameters"); }

                // As in the diff branch, the second argument is emitted as raw date-part text, and
                // the first argument is not cast.
                text_builder.nC(cFuncName);
                text_builder.nC("(");
                text_builder.nC(converter.Gi(aFnArgs.PP(0)));
                text_builder.nC(",");
                text_builder.nC(GetDatePartText(aFnArgs.PP(1)));
                text_builder.nC(")");
            }
            else if (cFuncName.Equals("last_day"))
            {
                if (aFnArgs.p() != 1 && aFnArgs.p() != 2) { throw new lj("GoogleBigQuery", cFuncName.ToUpper() + " function requires one or two parameters"); }

                // The optional second argument is emitted raw in the same way; with one argument
                // the output is last_day(<text>).
                text_builder.nC(cFuncName);
                text_builder.nC("(");
                text_builder.nC(converter.Gi(aFnArgs.PP(0)));
                if (aFnArgs.p() == 2)
                {
                    text_builder.nC(",");
                    text_builder.nC(GetDatePartText(aFnArgs.PP(1)));
                }
                text_builder.nC(")");
            }
            else if (cFuncName.Equals("datefromparts"))
            {
                if (aFnArgs.p() != 3) { throw new lj("GoogleBigQuery", "DATEFROMPARTS function requires three parameters"); }

                // Year, month and day are each cast to INT64 in argument order, so
                // DATEFROMPARTS(y, m, d) gives DATE(CAST(y AS INT64), CAST(m AS INT64), CAST(d AS
                // INT64)).
                text_builder.nC("DATE(");
                text_builder.nC(CastAs(aFnArgs.PP(0), "INT64"));
                text_builder.nC(", ").nC(CastAs(aFnArgs.PP(1), "INT64"));
                text_builder.nC(", ").nC(CastAs(aFnArgs.PP(2), "INT64"));
                text_builder.nC(")");
            }
            else if (cFuncName.Equals("current_date") || cFuncName.Equals("current_time") || cFuncName.Equals("current_timestamp"))
            {
                // No argument count is checked and any arguments are dropped; the output is the
                // lower-case name followed by ().
                text_builder.nC(cFuncName).nC("()");
            }
            else if (cFuncName.Equals("left"))
            {
                if (aFnArgs.p() != 2) { throw new lj("GoogleBigQuery", "LEFT function requires two parameters"); }

                // The string is cast to STRING and the count to INT64; RIGHT below follows the
                // same shape.
                text_builder.nC("LEFT(");
                text_builder.nC(CastAs(aFnArgs.PP(0), "STRING"));
                text_builder.nC(", ");
                text_builder.nC(CastAs(aFnArgs.PP(1), "INT64"));
                text_builder.nC(")");
            }
            else if (cFuncName.Equals("right"))
            {
                if (aFnArgs.p() != 2) { throw new lj("GoogleBigQuery", "RIGHT function requires two parameters"); }

                text_builder.nC("RIGHT(");
                text_builder.nC(CastAs(aFnArgs.PP(0), "STRING"));
                text_builder.nC(", ");
                text_builder.nC(CastAs(aFnArgs.PP(1), "INT64"));
                text_builder.nC(")");
            }
            else if (cFuncName.Equals("ascii"))
            {
                if (aFnArgs.p() != 1) { throw new lj("GoogleBigQuery", "ASCII function requires one parameter"); }

                text_builder.nC("ASCII(");
                text_builder.nC(CastAs(aFnArgs.PP(0), "STRING"));
                text_builder.nC(")");
            }
            else if (cFuncName.Equals("char") || cFuncName.Equals("unicode"))
            {
                if (aFnArgs.p() != 1) { throw new lj("GoogleBigQuery", "CHAR and UNICODE functions require one parameter"); }

                // CHAR and UNICODE both emit CHR of the argument cast to INT64.
                text_builder.nC("CHR(");
                text_builder.nC(CastAs(aFnArgs.PP(0), "INT64"));
                text_builder.nC(")");
            }
            else if (cFuncName.Equals("substring"))
            {
                if (aFnArgs.p() != 2 && aFnArgs.p() != 3) { throw new lj("GoogleBigQuery", "SUBSTRING function requires two or three parameters"); }

                // The optional third argument is the length; with two arguments SUBSTR runs to the
                // end of the string.
                text_builder.nC("SUBSTR(");
                text_builder.nC(CastAs(aFnArgs.PP(0), "STRING"));
                text_builder.nC(", ").nC(CastAs(aFnArgs.PP(1), "INT64"));
                if (aFnArgs.p() == 3)
                {
                    text_builder.nC(", ").nC(CastAs(aFnArgs.PP(2), "INT64"));
                }
                text_builder.nC(")");
            }
            else if (cFuncName.Equals("startswith"))
            {
                if (aFnArgs.p() != 2) { throw new lj("GoogleBigQuery", "STARTSWITH function requires three parameters"); }

                // Both the string and the prefix are cast to STRING; ENDSWITH below mirrors this
                // with ENDS_WITH.
                text_builder.nC("STARTS_WITH(");
                text_builder.nC(CastAs(aFnArgs.PP(0), "STRING"));
                text_builder.nC(", ").nC(CastAs(aFnArgs.PP(1), "STRING"));
                text_builder.nC(")");
            }
            else if (cFuncName.Equals("endswith"))
            {
                if (aFnArgs.p() != 2) { throw new lj("GoogleBigQuery", "ENDSWITH function requires three parameters"); }

                text_builder.nC("ENDS_WITH(");
                text_builder.nC(CastAs(aFnArgs.PP(0), "STRING"));
                text_builder.nC(", ").nC(CastAs(aFnArgs.PP(1), "STRING"));
                text_builder.nC(")");
            }
            else if (cFuncName.Equals("space"))
            {
                if (aFnArgs.p() != 1) { throw new lj("GoogleBigQuery", "SPACE function requires one parameter"); }

                // SPACE(n) becomes n repetitions of a single space; for example, SPACE(3) gives
                // three spaces.
                text_builder.nC("REPEAT(' ', ");
                text_builder.nC(CastAs(aFnArgs.PP(0), "INT64"));
                text_builder.nC(")");
            }
            else if (cFuncName.Equals("len"))
            {
                if (aFnArgs.p() != 1) { throw new lj("GoogleBigQuery", "LEN function requires one parameter"); }

                text_builder.nC("LENGTH(");
                text_builder.nC(CastAs(aFnArgs.PP(0), "STRING"));
                text_builder.nC(")");
            }
            else if (cFuncName.Equals("contains"))
            {
                if (aFnArgs.p() != 2) { throw new lj("GoogleBigQuery", "CONTAINS function requires one parameter"); }

                // STRPOS returns 0 when the second string does not occur, so the comparison is
                // true only when it is found.
                text_builder.nC("(STRPOS(");
                text_builder.nC(CastAs(aFnArgs.PP(0), "STRING"));
                text_builder.nC(",").nC(CastAs(aFnArgs.PP(1), "STRING"));
                text_builder.nC(")!=0)");
            }
            else if (cFuncName.Equals("concat"))
            {
                text_builder.nC(TranslateConcat(function));
            }
            else if (cFuncName.Equals("locate") || cFuncName.Equals("position"))
            {
                // LOCATE accepts an optional third start argument; POSITION takes exactly two.
                if (cFuncName.Equals("locate"))
                {
                    if (aFnArgs.p() != 2 && aFnArgs.p() != 3) { throw new lj("GoogleBigQuery", "LOCATE function requires 2 or 3 parameters"); }
                }
                else
                {
                    if (aFnArgs.p() != 2) { throw new lj("GoogleBigQuery", "POSITION function requires 2"); }
                }

                // The arguments swap: the first is the text searched for and the second the text
                // searched in, so LOCATE(s, t) gives INSTR(CAST(t AS STRING), CAST(s AS STRING)).
                text_builder.nC("INSTR(");
                text_builder.nC(CastAs(aFnArgs.PP(1), "STRING"));
                text_builder.nC(", ");
                text_builder.nC(CastAs(aFnArgs.PP(0), "STRING"));

                if (aFnArgs.p() == 3)
                {
                    text_builder.nC(", ").nC(CastAs(aFnArgs.PP(2), "INT64"));
                }

                text_builder.nC(")");
            }
            else if (cFuncName.Equals("expr")) { return M(function); }
            else if (cFuncName.Equals("negate"))
            {
                if (aFnArgs.p() != 1) { throw new lj("GoogleBigQuery", "NEGATE function requires one parameter"); }

                // The parentheses make a compound operand negate as a whole; for example, a - b
                // gives -(a - b).
                text_builder.nC("-(").nC(converter.Gi(aFnArgs.PP(0))).nC(")");
            }
            else if (cFuncName.Equals("stdev"))
            {
                if (aFnArgs.p() != 1) { throw new lj("GoogleBigQuery", "STDEV function requires one parameter"); }

                // The sample forms STDEV and VAR map to STDDEV and VARIANCE, and the population
                // forms STDEVP and VARP map to STDDEV_POP and VAR_POP.
                text_builder.nC("STDDEV(").nC(converter.Gi(aFnArgs.PP(0))).nC(")");
            }
            else if (cFuncName.Equals("stdevp"))
            {
                if (aFnArgs.p() != 1) { throw new lj("GoogleBigQuery", "STDEVP function requires one parameter"); }

                text_builder.nC("STDDEV_POP(").nC(converter.Gi(aFnArgs.PP(0))).nC(")");
            }
            else if (cFuncName.Equals("var"))
            {
                if (aFnArgs.p() != 1) { throw new lj("GoogleBigQuery", "VAR function requires one parameter"); }

                text_builder.nC("VARIANCE(").nC(converter.Gi(aFnArgs.PP(0))).nC(")");
            }
            else if (cFuncName.Equals("varp"))
            {
                if (aFnArgs.p() != 1) { throw new lj("GoogleBigQuery", "VARP function requires one parameter"); }

                text_builder.nC("VAR_POP(").nC(converter.Gi(aFnArgs.PP(0))).nC(")");
            }
            else if (cFuncName.Equals("cot"))
            {
                if (aFnArgs.p() != 1) { throw new lj("GoogleBigQuery", "COT function requires one parameter"); }

                // The operand's text appears twice. A zero tangent yields NULL instead of a
                // division by zero.
                text_builder.nC("(CASE WHEN TAN(").nC(converter.Gi(aFnArgs.PP(0))).nC(") = 0 THEN NULL ELSE 1 / TAN(").nC(converter.Gi(aFnArgs.PP(0))).nC(") END)");
            }
            else if (cFuncName.Equals("square"))
            {
                if (aFnArgs.p() != 1) { throw new lj("GoogleBigQuery", "SQUARE function requires one parameter"); }

                string cNode = converter.Gi(aFnArgs.PP(0));
                // Squares by repeating the operand text, so the argument expression appears twice
                // in the output.
                text_builder.nC("(").nC(cNode).nC("*").nC(cNode).nC(")");
            }
            else if (cFuncName.Equals("sqrt"))
            {
                if (aFnArgs.p() != 1) { throw new lj("GoogleBigQuery", "SQRT function requires one parameter"); }

                string cNode = converter.Gi(aFnArgs.PP(0));
                // A negative operand yields NULL instead of reaching SQRT; the operand text
                // appears twice.
                text_builder.nC("(CASE WHEN ").nC(cNode).nC(" < 0 THEN NULL ELSE SQRT(").nC(cNode).nC(") END)");
            }
            else if (cFuncName.Equals("pi"))
            {
                if (aFnArgs.p() != 0) { throw new lj("GoogleBigQuery", "PI function requires no parameters"); }

                text_builder.nC("3.1415926535");
            }
            else if (cFuncName.Equals("radians"))
            {
                if (aFnArgs.p() != 1) { throw new lj("GoogleBigQuery", "RADIANS function requires no parameters"); }

                // The argument is cast to FLOAT64 before it is multiplied by the same literal the
                // pi branch emits and divided by 180; the degrees branch swaps the two factors.
                text_builder.nC("(").nC(CastAs(aFnArgs.PP(0), "FLOAT64"));
                text_builder.nC(" * 3.1415926535 / 180)");
            }
            else if (cFuncName.Equals("degrees"))
            {
                if (aFnArgs.p() != 1) { throw new lj("GoogleBigQuery", "DEGREES function requires no parameters"); }

                text_builder.nC("(").nC(CastAs(aFnArgs.PP(0), "FLOAT64"));
                text_builder.nC(" * 180 / 3.1415926535)");
            }
            else if (cFuncName.Equals("cast"))
            {
                // TranslateCast checks its own argument count and folds constant arguments into
                // literals.
                text_builder.nC(TranslateCast(function));
            }
            else if (cFuncName.Equals("safe_cast"))
            {
                if (aFnArgs.p() != 2) { throw new lj("GoogleBigQuery", "SAFE_CAST function requires two parameters"); }

                string cTypeName;

                // The type may come from a wRk node through x() or from a constant through
                // dV().N(null). If Uv.QK is true for the result, an lj is thrown.
                if (aFnArgs.PP(1) is wRk)
                {
                    cTypeName = ((wRk)aFnArgs.PP(1)).x();
                }
                else
                {
                    cTypeName = aFnArgs.PP(1).dV().N(null);
                }

                if (Uv.QK(cTypeName))
                {
                    throw new lj("GoogleBigQuery", "Second parameter to SAFE_CAST must be a type name");
                }

                // The mapped name is placed verbatim after AS, and the first argument's text is
                // used uncast.
                string cGoogleBigQueryType = typeMap.QK(cTypeName);

                text_builder = new kop();
                text_builder.nC("SAFE_CAST(");
                text_builder.nC(converter.Gi(aFnArgs.PP(0)));
                text_builder.nC(" AS ");
                text_builder.nC(cGoogleBigQueryType);
                text_builder.nC(")");
            }
            else if (cFuncName.Equals("iif"))
            {
                if (aFnArgs.p() != 3) { throw new lj("GoogleBigQuery", "IIF function requires 3 parameters"); }

                // IIF maps argument for argument onto IF(condition, then, else).
                text_builder.nC("IF(");
                text_builder.nC(converter.Gi(aFnArgs.PP(0)));
                text_builder.nC(", ");
                text_builder.nC(converter.Gi(aFnArgs.PP(1)));
                text_builder.nC(", ");
                text_builder.nC(converter.Gi(aFnArgs.PP(2)));
                text_builder.nC(")");
            }
            else if (cFuncName.Equals("trim"))
            {
                if (aFnArgs.p() != 3 && aFnArgs.p() != 2) { throw new lj("GoogleBigQuery", "TRIM function requires 2 or 3 parameters"); }

                // The first argument is the trim mode: leading selects LTRIM, trailing selects
                // RTRIM, and any other text selects TRIM.
                string cTrimSpecification = aFnArgs.PP(0).dV().N("both").ToLower();
                if (cTrimSpecification.Equals("leading"))
                {
                    text_builder.nC("LTRIM(");
                }
                else if (cTrimSpecification.Equals("trailing"))
                {
                    text_builder.nC("RTRIM(");
                }
                else
                {
                    text_builder.nC("TRIM(");
                }

                // With three arguments, the string is the third and the characters to trim are the
                // second, which are skipped when that node is null. With two arguments, the string
                // is the second and no characters are given. For example, (leading, 'x', s) gives
                // LTRIM(CAST(s AS STRING), CAST('x' AS STRING)).
                int stringIndex = -1;
                int trimExpression = -1;
                if (aFnArgs.p() == 3)
                {
                    stringIndex = 2;
                    if (aFnArgs.PP(1) != null)
                    {
                        trimExpression = 1;
                    }
                }
                else if (aFnArgs.p() == 2)
                {
                    stringIndex = 1;
                }

                text_builder.nC(CastAs(aFnArgs.PP(stringIndex), "STRING"));
                if (trimExpression != -1)
                {
                    text_builder.nC(", ");
                    text_builder.nC(CastAs(aFnArgs.PP(trimExpression), "STRING"));
                }
                text_builder.nC(")");
            }
            else { text_builder.S(0); }

            // Names that match no branch reach the final else above and still return
            // text_builder's text.
            string cFuncText = text_builder.ToString();
            return cFuncText;
        }

        private string NormalizeDatePart(string datePart)
        {
            // The input is lower-cased and then each part's aliases are mapped to one upper-case
            // name: yy, yyyy and year give YEAR, n and mi give MINUTE, dw gives DAYOFWEEK, and
            // dayofmonth joins DAY. Any other text throws lj naming the part.
            datePart = datePart.ToLower();
            if (datePart.Equals("year") || datePart.Equals("yy") || datePart.Equals("yyyy")) { return "YEAR"; }
            else if (datePart.Equals("quarter") || datePart.Equals("qq") || datePart.Equals("q")) { return "QUARTER"; }
            else if (datePart.Equals("month") || datePart.Equals("mm") || datePart.Equals("m")) { return "MONTH"; }
            else if (datePart.Equals("dayofyear") || datePart.Equals("dy") || datePart.Equals("y")) { return "DAYOFYEAR"; }
            else if (datePart.Equals("day") || datePart.Equals("dd") || datePart.Equals("d") || datePart.Equals("dayofmonth")) { return "DAY"; }
            else if (datePart.Equals("week") || datePart.Equals("wk") || datePart.Equals("ww")) { return "WEEK"; }
            else if (datePart.Equals("weekday") || datePart.Equals("dw") || datePart.Equals("dayofweek")) { return "DAYOFWEEK"; }
            else if (datePart.Equals("hour") || datePart.Equals("hh")) { return "HOUR"; }
            else if (datePart.Equals("minute") || datePart.Equals("mi") || datePart.Equals("n")) { return "MINUTE"; }
            else if (datePart.Equals("second") || datePart.Equals("ss") || datePart.Equals("s")) { return "SECOND"; }
            else if (datePart.Equals("millisecond") || datePart.Equals("ms")) { return "MILLISECOND"; }
            else if (datePart.Equals("microsecond") || datePart.Equals("mcs")) { return "MICROSECOND"; }
            else if (datePart.Equals("iso_week") || datePart.Equals("isowk") || datePart.Equals("isoww") || datePart.Equals("isoweek")) { return "ISOWEEK"; }
            else if (datePart.Equals("isoyear")) { return "ISOYEAR"; }
            else { throw new lj("GoogleBigQuery", "DATEPART does not support part " + datePart); }
        }

        private static string GetDatePartText(wbl node)
        {
            // A wRk node's x() text is returned lower-cased, a wvF constant's v() text is returned
            // unchanged, and any other node throws. Callers that skip NormalizeDatePart therefore
            // emit a constant's text exactly as written.
            if (node is wRk)
                return ((wRk)node).x().ToLower();
            else if (node is wvF)
                return ((wvF)node).v();
            else
                throw new lj("GoogleBigQuery", "Unable to convert date function: Cannot extract date-part from first argument");
        }
    }
}
