/*
 * Turns function calls from an expression tree into BigQuery Standard SQL text. The public method
 * d compares the lowercased function name against a fixed set of names, checks the argument count
 * (throwing Bu when it is wrong), and builds the SQL by concatenating pieces, mostly wrapping each
 * argument's text from translator.oK in a CAST through CastExpression. Date-part arguments go
 * through GetDatePartName, then either NormalizeDatePart, which maps an alias to one uppercase
 * name, plus TranslateIntervalPart for the DATETIME_ADD, DATETIME_DIFF and DATETIME_TRUNC forms,
 * or CheckDatePartName for the pass-through date_diff and date_trunc families. The two
 * collaborators are set once in the constructor and nothing else is stored, so calls need no
 * particular order; S builds a two-operand CONCAT on its own.
 */
namespace dbo200c
{
    using System;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Holds no state of its own beyond the two constructor arguments, so one instance can serve
    /// any number of d and S calls.
    /// </summary>
    internal class TcJ
    {
        /// <summary>
        /// Supplies the SQL text for argument subexpressions through oK, and the fallback and
        /// literal renderings used by TranslateLocate and TranslateCast.
        /// </summary>
        Nuk translator;
        /// <summary>
        /// Used only by TranslateCast, where GG turns the second CAST argument's text into the type
        /// name that the branches below compare against, such as INT64 or STRING.
        /// </summary>
        Iv typeMapper;

        public TcJ(Nuk translator, Iv typeMapper)
        {
            this.translator = translator;
            this.typeMapper = typeMapper;
        }

        /// <summary>
        /// Always wraps the argument in an explicit CAST, even when it may already have that type,
        /// so BigQuery functions that take only one type get the type they need; for example, a
        /// column c with type STRING gives CAST(c AS STRING).
        /// </summary>
        private string CastExpression(NPe expr, string type)
        {
            var ret = "CAST(" + translator.oK(expr) + " AS " + type + ")";

            return ret;
        }

        // ExtractDatePart : EXTRACT(<part> FROM <expression as DATETIME>)
        private string ExtractDatePart(string part, NPe expr)
        {
            // The part name goes through NormalizeDatePart, so aliases such as dd or dayofmonth
            // both become DAY and an unknown part throws before any SQL is built; the source is
            // forced to DATETIME so DATE and TIMESTAMP inputs are accepted too.
            var ret = new fJk();
            ret.ii("EXTRACT(");
            ret.ii(NormalizeDatePart(part)).ii(" FROM ");
            ret.ii(CastExpression(expr, "DATETIME"));
            ret.ii(")");

            return ret.ToString();
        }

        // TranslateIntervalPart: Translate date parts for the intervals of DateAdd, DateDiff and DateTrunc functions
        private string TranslateIntervalPart(string value)
        {
            // Expects the uppercase names that NormalizeDatePart returns, because Equals here is
            // case-sensitive; the two day-based parts are folded into DAY since an interval unit
            // has no weekday or day-of-year form, so DATEADD('dw', 2, x) adds INTERVAL 2 DAY.
            if (value.Equals("DAYOFWEEK"))
            {
                return "DAY";
            }
            else if (value.Equals("DAYOFYEAR"))
            {
                return "DAY";
            }

            return value;
        }

        // TranslateCast : CAST( expression , type ), literals are converted directly
        private string TranslateCast(NxI function)
        {
            // At least two arguments are required: the value and the target type; any extra
            // argument is ignored.
            var args = function.F();
            if (args.E() < 2)
            {
                throw new Bu("GoogleBigQuery", "CAST function requires two parameters");
            }

            // The target type is read as the second argument's text, with an empty string as the
            // default passed to r, then mapped through typeMapper.GG; every comparison below is
            // against that mapped name.
            string targetType = args.u(1).jB().r("");
            targetType = typeMapper.GG(targetType);

            // A literal source is folded into a BigQuery literal of the target type where a branch
            // exists; a literal whose kind or target matches no branch drops out of the switch
            // into the generic CAST path further down.
            if (args.u(0).jA())
            {
                NIv literal = args.u(0).jB();
                double number;
                BA date;
                switch (literal.d())
                {
                    // A null literal stays NULL whatever the target type, so no CAST is emitted
                    // for it.
                    case NIw.Null:
                        return "NULL";
                    case NIw.Boolean:
                        // A boolean goes only to BOOL, where it keeps the translator's literal
                        // rendering, or to INT64 as 1 or 0; any other target throws.
                        if (targetType.Equals("BOOL"))
                        {
                            return translator.Uj(new NIA(literal));
                        }
                        if (targetType.Equals("INT64"))
                        {
                            return literal.I(false) ? "1" : "0";
                        }
                        throw new Bu("BigQuery", "Unsupported CAST from BOOL to " + targetType);
                    // A string literal is converted here to the target type; for INT64, FLOAT64
                    // and NUMERIC the value from literal.x(0d) is used, and for the date and time
                    // types the value from literal.T(null).
                    case NIw.String:
                        if (targetType.Equals("STRING"))
                        {
                            return translator.Uj(new NIA(literal));
                        }
                        if (targetType.Equals("INT64"))
                        {
                            number = literal.x(0d);
                            // The int cast truncates toward zero, so a value of 3.9 gives 3 and
                            // -3.9 gives -3.
                            return string.Concat((int)number);
                        }
                        if (targetType.Equals("FLOAT64"))
                        {
                            number = literal.x(0d);
                            return string.Concat(number);
                        }
                        if (targetType.Equals("NUMERIC"))
                        {
                            number = literal.x(0d);
                            // NUMERIC is written as a typed literal, so a value of 2.5 gives
                            // NUMERIC '2.5'.
                            return "NUMERIC '" + number + "'";
                        }
                        if (targetType.Equals("BOOL"))
                        {
                            return literal.I(false) ? "TRUE" : "FALSE";
                        }
                        if (targetType.Equals("DATE"))
                        {
                            date = literal.T(null);
                            return "DATE '" + date.Ae("yyyy-MM-dd") + "'";
                        }
                        if (targetType.Equals("TIME"))
                        {
                            date = literal.T(null);
                            return "TIME '" + date.Ae("") + "'";
                        }
                        if (targetType.Equals("DATETIME"))
                        {
                            date = literal.T(null);
                            return "DATETIME '" + date.Ae("") + "'";
                        }
                        if (targetType.Equals("TIMESTAMP"))
                        {
                            date = literal.T(null);
                            return "TIMESTAMP '" + date.Ae("") + "'";
                        }
                        // A string target not listed above, for example BYTES, leaves the switch
                        // and is handled by the generic CAST at the end.
                        break;
                    case NIw.Number:
                        if (targetType.Equals("INT64"))
                        {
                            number = literal.x(0d);
                            return string.Concat((int)number);
                        }
                        if (targetType.Equals("FLOAT64"))
                        {
                            number = literal.x(0d);
                            // A number going to FLOAT64 keeps an explicit CAST around the number's
                            // text instead of a bare literal.
                            return "CAST(" + number + " AS FLOAT64)";
                        }
                        if (targetType.Equals("NUMERIC"))
                        {
                            number = literal.x(0d);
                            return "NUMERIC '" + number + "'";
                        }
                        if (targetType.Equals("BOOL"))
                        {
                            number = literal.x(0d);
                            // Any nonzero value counts as TRUE, so 0 gives FALSE while 0.5 or -1
                            // give TRUE.
                            return number == 0d ? "FALSE" : "TRUE";
                        }
                        if (targetType.Equals("STRING"))
                        {
                            string text = literal.r(null);
                            // The choice between the quoted literal.k(0) form and the quoted
                            // double form depends on DZ.Kh applied to the literal's text from
                            // literal.r(null).
                            if (DZ.Kh(text))
                            {
                                return "'" + literal.k(0) + "'";
                            }
                            number = literal.x(0d);
                            return "'" + number + "'";
                        }
                        throw new Bu("BigQuery", "Unsupported CAST from number to " + targetType);
                    case NIw.Date:
                        if (targetType.Equals("STRING"))
                        {
                            date = literal.T(null);
                            return date.ToString();
                        }
                        if (targetType.Equals("DATE"))
                        {
                            date = literal.T(null);
                            return "DATE '" + date.Ae("yyyy-MM-dd") + "'";
                        }
                        if (targetType.Equals("TIME"))
                        {
                            date = literal.T(null);
                            return "TIME '" + date.Ae("") + "'";
                        }
                        if (targetType.Equals("DATETIME"))
                        {
                            date = literal.T(null);
                            return "DATETIME '" + date.Ae("") + "'";
                        }
                        if (targetType.Equals("TIMESTAMP"))
                        {
                            date = literal.T(null);
                            return "TIMESTAMP '" + date.Ae("") + "'";
                        }
                        throw new Bu("BigQuery", "Unsupported CAST from datetime to " + targetType);
                }
            }

            // A non-literal source going to INT64 passes through FLOAT64 first, so an input such
            // as the string '2.5', which a direct CAST to INT64 rejects, is still converted.
            if (targetType.Equals("INT64"))
            {
                return "CAST(" + CastExpression(args.u(0), "FLOAT64") + " AS INT64)";
            }

            // Every other non-literal source, and any literal case that left the switch, becomes a
            // plain CAST to the mapped type.
            return CastExpression(args.u(0), targetType);
        }

        // TranslateLocate : LOCATE( substring , string [ , start ] ) to STRPOS
        private string TranslateLocate(NxI function)
        {
            // The argument order is reversed: LOCATE takes the substring first, while STRPOS takes
            // the string to search first and returns 0 when the substring is absent.
            var args = function.F();
            var ret = new fJk();
            // Two arguments: LOCATE(sub, str) becomes STRPOS(CAST(str AS STRING), CAST(sub AS
            // STRING)).
            if (args.E() == 2)
            {
                ret.ii("STRPOS");
                ret.ii("(");
                ret.ii(CastExpression(args.u(1), "STRING"));
                ret.ii(", ");
                ret.ii(CastExpression(args.u(0), "STRING"));
                ret.ii(")");
            }
            else if (args.E() == 3)
            {
                // Three arguments: the search runs over SUBSTR of the string from the given start,
                // with the start cast to INT64.
                ret.ii("STRPOS(").ii("SUBSTR(");
                ret.ii(CastExpression(args.u(1), "STRING"));
                ret.ii(", ");
                ret.ii(CastExpression(args.u(2), "INT64"));
                ret.ii("), ");
                ret.ii(CastExpression(args.u(0), "STRING"));
                ret.ii(")");
            }
            else
            {
                // Any other argument count is handed back to translator.Ul with the whole function
                // node.
                ret.ii(translator.Ul(function));
            }

            return ret.ToString();
        }

        // TranslateConcat : CONCAT of all arguments, non-string literals are quoted
        private string TranslateConcat(NxI function)
        {
            // Emits CONCAT with every argument made a string, since BigQuery CONCAT does not take
            // mixed types; with zero arguments the result is CONCAT().
            var args = function.F();
            var ret = new fJk();
            ret.ii("CONCAT(");
            for (int i = 0; i < args.E(); i++)
            {
                if (i > 0)
                {
                    ret.ii(", ");
                }

                NPe arg = args.u(i);
                // Only NIA arguments are treated as literals; a string literal keeps the
                // translator's rendering, while any other literal kind has its text from
                // literal.r(null) placed inside single quotes.
                if (arg is NIA)
                {
                    NIv literal = arg.jB();
                    if (literal.d() != NIw.String)
                    {
                        ret.ii("'");
                        ret.ii(literal.r(null));
                        ret.ii("'");
                    }
                    else
                    {
                        ret.ii(translator.oK(arg));
                    }
                }
                else
                {
                    // Every argument that is not an NIA literal gets an explicit cast to STRING.
                    ret.ii(CastExpression(arg, "STRING"));
                }
            }
            ret.ii(")");

            return ret.ToString();
        }

        public string S(NSI f)
        {
            // Both operands, taken from f.H() and f.E(), are cast to STRING before CONCAT, so
            // non-string operands can be joined too; for example, operands a and 1 give
            // CONCAT(CAST(a AS STRING), CAST(1 AS STRING)).
            var ret = new fJk();
            ret.ii("CONCAT(");
            ret.ii(CastExpression(f.H(), "STRING"));
            ret.ii(", ").ii(CastExpression(f.E(), "STRING"));
            ret.ii(")");

            return ret.ToString();
        }

        public string d(NxI function)
        {
            // Matching is done on the lowercased name, so YEAR, Year and year all take the same
            // branch; the pass-through branches below write this lowercased name into the SQL.
            var functionName = function.E().ToLower();
            var args = function.F();
            var ret = new fJk();
            string part;
            string formatted;
            string temp;

            // built-in functions
            // YEAR, YY
            // QUARTER, QQ, Q
            // MONTH, MM, M
            // DAYOFYEAR, DY, Y
            // DAY, DD, D, DAYOFMONTH
            // WEEK, WK, W
            // WEEKDAY, DW, DAYOFWEEK
            // HOUR, HH
            // MINUTE, MI, N
            // SECOND, SS, S
            // MILLISECOND, MS
            // MICROSECOND, MCS
            // ISO_WEEK, ISOWK, ISOWW, ISOWEEK
            // ISOYEAR
            if (functionName.Equals("year") ||
                functionName.Equals("isoyear") ||
                functionName.Equals("dayofyear") ||
                functionName.Equals("quarter") ||
                functionName.Equals("month") ||
                functionName.Equals("dayofmonth") ||
                functionName.Equals("week") ||
                functionName.Equals("isoweek") ||
                functionName.Equals("dayofweek") ||
                functionName.Equals("day") ||
                functionName.Equals("hour") ||
                functionName.Equals("minute") ||
                functionName.Equals("second"))
            {
                // Each of these names takes exactly one argument; the function name itself becomes
                // the EXTRACT part through NormalizeDatePart, so dayofmonth gives EXTRACT(DAY FROM
                // ...) and isoweek gives EXTRACT(ISOWEEK FROM ...).
                if (args.E() != 1)
                {
                    throw new Bu("GoogleBigQuery", "Date function " + functionName + " requires 1 parameter");
                }

                ret.ii(ExtractDatePart(functionName, args.u(0)));
            }
            // dateadd
            else if (functionName.Equals("dateadd"))
            {
                if (args.E() != 3)
                {
                    throw new Bu("GoogleBigQuery", "DATEADD function requires two parameters");
                }

                // The argument layout is (part, amount, date); for example, DATEADD('mm', 3, d)
                // gives DATETIME_ADD(CAST(d AS DATETIME), INTERVAL CAST(3 AS INT64) MONTH).
                ret.ii("DATETIME_ADD(");
                ret.ii(CastExpression(args.u(2), "DATETIME"));
                ret.ii(", INTERVAL ").ii(CastExpression(args.u(1), "INT64"));
                ret.ii(" ").ii(TranslateIntervalPart(NormalizeDatePart(GetDatePartName(args.u(0)))));
                ret.ii(")");
            }
            // datediff
            else if (functionName.Equals("datediff"))
            {
                if (args.E() != 3)
                {
                    throw new Bu("GoogleBigQuery", "DATEDIFF function requires two parameters");
                }

                // The layout is (part, start, end), while DATETIME_DIFF subtracts its second
                // argument from its first, so the end goes first to keep the sign: DATEDIFF('day',
                // a, b) gives DATETIME_DIFF(b, a, DAY), which is positive when b is later.
                ret.ii("DATETIME_DIFF(");
                ret.ii(CastExpression(args.u(2), "DATETIME"));
                ret.ii(", ").ii(CastExpression(args.u(1), "DATETIME"));
                ret.ii(", ").ii(TranslateIntervalPart(NormalizeDatePart(GetDatePartName(args.u(0)))));
                ret.ii(")");
            }
            // date_trunc2
            else if (functionName.Equals("date_trunc2"))
            {
                if (args.E() != 2 && args.E() != 3)
                {
                    throw new Bu("GoogleBigQuery", "DATE_TRUNC2 function requires two parameters");
                }

                // An optional third argument names the first day of the week; its text is read
                // with an empty default, and it is used only when the part is WEEK and ignored for
                // any other part.
                string ISOWeekFirstDay = null;
                if (args.E() == 3)
                {
                    ISOWeekFirstDay = args.u(2).jB().r("");
                }

                string datePart = TranslateIntervalPart(NormalizeDatePart(GetDatePartName(args.u(0))));
                // The week-start suffix is considered only for WEEK, and only when
                // DZ.Kn(ISOWeekFirstDay) is false; ISOWEEK never gets a suffix.
                if (datePart.Equals("WEEK") && !DZ.Kn(ISOWeekFirstDay))
                {
                    string weekDay = ISOWeekFirstDay.Trim();
                    // The trimmed name must match one of the System.DayOfWeek names, Sunday to
                    // Saturday, ignoring case; anything else, such as 'mon', throws.
                    if (!Array.Exists(Enum.GetNames(typeof(DayOfWeek)), n => n.Equals(weekDay, StringComparison.OrdinalIgnoreCase)))
                    {
                        throw new Bu("GoogleBigQuery", "DATE_TRUNC2 does not support week start " + ISOWeekFirstDay);
                    }
                    // For example, ('week', d, ' monday ') gives WEEK(MONDAY), so the SQL becomes
                    // DATETIME_TRUNC(CAST(d AS DATETIME), WEEK(MONDAY)).
                    datePart = datePart + "(" + weekDay.ToUpper() + ")";
                }

                ret.ii("DATETIME_TRUNC(");
                ret.ii(CastExpression(args.u(1), "DATETIME"));
                ret.ii(", ").ii(datePart).ii(")");
            }
            // datename
            else if (functionName.Equals("datename"))
            {
                if (args.E() != 2)
                {
                    throw new Bu("GoogleBigQuery", "DATENAME function requires two parameters");
                }

                // Every part that NormalizeDatePart can return has a FORMAT_DATETIME pattern
                // below, and an unknown part has already thrown, so format is never left empty.
                part = NormalizeDatePart(GetDatePartName(args.u(0)));
                string format = "";
                if (part.Equals("YEAR"))
                {
                    format = "%Y";
                }
                else if (part.Equals("QUARTER"))
                {
                    format = "%Q";
                }
                else if (part.Equals("MONTH"))
                {
                    format = "%B";
                }
                else if (part.Equals("DAYOFYEAR"))
                {
                    format = "%j";
                }
                else if (part.Equals("DAY"))
                {
                    format = "%d";
                }
                else if (part.Equals("WEEK"))
                {
                    format = "%W";
                }
                else if (part.Equals("DAYOFWEEK"))
                {
                    format = "%A";
                }
                else if (part.Equals("HOUR"))
                {
                    format = "%H";
                }
                else if (part.Equals("MINUTE"))
                {
                    format = "%M";
                }
                else if (part.Equals("SECOND"))
                {
                    format = "%S";
                }
                else if (part.Equals("MILLISECOND"))
                {
                    format = "%E3S";
                }
                else if (part.Equals("MICROSECOND"))
                {
                    format = "%E6S";
                }
                else if (part.Equals("ISOWEEK"))
                {
                    format = "%V";
                }
                else if (part.Equals("ISOYEAR"))
                {
                    format = "%G";
                }

                // Leading zeros are stripped from the formatted text, and the CASE puts back '0'
                // when nothing is left: day '05' gives '5', and hour '00' becomes '' after LTRIM
                // and then '0'; the formatted text is written twice, once in the test and once in
                // the ELSE.
                formatted = "LTRIM(FORMAT_DATETIME('" + format + "', " + CastExpression(args.u(1), "DATETIME") + "), '0')";
                ret.ii("(CASE WHEN ");
                ret.ii(formatted);
                ret.ii(" = '' THEN '0' ELSE ");
                ret.ii(formatted);
                ret.ii(" END)");
            }
            // datepart
            else if (functionName.Equals("datepart"))
            {
                if (args.E() != 2)
                {
                    throw new Bu("GoogleBigQuery", "DATEPART function requires two parameters");
                }

                // The part name is not normalized here because ExtractDatePart normalizes it, so
                // DATEPART('qq', d) gives EXTRACT(QUARTER FROM CAST(d AS DATETIME)).
                part = GetDatePartName(args.u(0));
                ret.ii(ExtractDatePart(part, args.u(1)));
            }
            // date_diff, datetime_diff, timestamp_diff
            else if (functionName.Equals("date_diff") || functionName.Equals("datetime_diff") || functionName.Equals("timestamp_diff"))
            {
                if (args.E() != 3)
                {
                    throw new Bu("GoogleBigQuery", functionName.ToUpper() + " function requires three parameters");
                }

                // These are passed to BigQuery nearly as written: the lowercased name, the first
                // two arguments untouched, and the part taken from the third argument after the
                // CheckDatePartName pattern check.
                ret.ii(functionName);
                ret.ii("(");
                ret.ii(translator.oK(args.u(0)));
                ret.ii(",");
                ret.ii(translator.oK(args.u(1)));
                ret.ii(",");
                ret.ii(CheckDatePartName(GetDatePartName(args.u(2))));
                ret.ii(")");
            }
            // date_trunc, datetime_trunc, timestamp_trunc
            else if (functionName.Equals("date_trunc") || functionName.Equals("datetime_trunc") || functionName.Equals("timestamp_trunc"))
            {
                if (args.E() != 2)
                {
                    throw new Bu("GoogleBigQuery", functionName.ToUpper() + " function requires two parameters");
                }

                ret.ii(functionName);
                ret.ii("(");
                ret.ii(translator.oK(args.u(0)));
                ret.ii(",");
                // For the trunc family the part is the second argument, and the same
                // CheckDatePartName pattern check applies.
                ret.ii(CheckDatePartName(GetDatePartName(args.u(1))));
                ret.ii(")");
            }
            // dateFromparts
            else if (functionName.Equals("datefromparts"))
            {
                if (args.E() != 3)
                {
                    throw new Bu("GoogleBigQuery", "DATEFROMPARTS function requires three parameters");
                }

                // Year, month and day are each cast to INT64 because BigQuery DATE(year, month,
                // day) takes integers.
                ret.ii("DATE(");
                ret.ii(CastExpression(args.u(0), "INT64"));
                ret.ii(", ").ii(CastExpression(args.u(1), "INT64"));
                ret.ii(", ").ii(CastExpression(args.u(2), "INT64"));
                ret.ii(")");
            }
            else if (functionName.Equals("current_date") || functionName.Equals("current_time") || functionName.Equals("current_timestamp"))
            {
                // Any arguments are ignored, and the name is written in lowercase with empty
                // parentheses.
                ret.ii(functionName).ii("()");
            }
            // LEFT( string_expression , integer_expression )
            // RIGHT( string_expression , integer_expression )
            else if (functionName.Equals("left"))
            {
                if (args.E() != 2)
                {
                    throw new Bu("GoogleBigQuery", "LEFT function requires two parameters");
                }

                // Takes the first n characters through SUBSTR of the value cast to STRING, with 0
                // as the start position.
                ret.ii("SUBSTR(");
                ret.ii(CastExpression(args.u(0), "STRING"));
                ret.ii(", 0, ");
                ret.ii(CastExpression(args.u(1), "INT64"));
                ret.ii(")");
            }
            else if (functionName.Equals("right"))
            {
                if (args.E() != 2)
                {
                    throw new Bu("GoogleBigQuery", "RIGHT function requires two parameters");
                }

                ret.ii("SUBSTR(");
                ret.ii(CastExpression(args.u(0), "STRING"));
                // A negative start counts from the end of the string, so RIGHT(s, 3) gives
                // SUBSTR(CAST(s AS STRING), -1 * (CAST(3 AS INT64))), which yields the last three
                // characters.
                ret.ii(", -1 * (");
                ret.ii(CastExpression(args.u(1), "INT64"));
                ret.ii("))");
            }
            // ASCII( character_expression )
            // CHAR( integer_expression )
            // UNICODE ( 'ncharacter_expression' )
            else if (functionName.Equals("ascii"))
            {
                if (args.E() != 1)
                {
                    throw new Bu("GoogleBigQuery", "ASCII function requires one parameter");
                }

                // Takes the first code point of the string; OFFSET(0) is a zero-based array index,
                // so an empty string raises an index error when the query runs.
                ret.ii("TO_CODE_POINTS(").ii(CastExpression(args.u(0), "STRING")).ii(")[OFFSET(0)]");
            }
            else if (functionName.Equals("char") || functionName.Equals("unicode"))
            {
                if (args.E() != 1)
                {
                    throw new Bu("GoogleBigQuery", "ASCII function requires one parameter");
                }

                // The integer is wrapped in a one-element array because CODE_POINTS_TO_STRING
                // takes an array, and the result is cut to its first character.
                ret.ii("SUBSTR(CODE_POINTS_TO_STRING([");
                ret.ii(CastExpression(args.u(0), "INT64"));
                ret.ii("]), 0, 1)");
            }
            else if (functionName.Equals("substring"))
            {
                if (args.E() != 2 && args.E() != 3)
                {
                    throw new Bu("GoogleBigQuery", "SUBSTRING function requires two or three parameters");
                }

                // The start and the optional length are each cast to INT64; with two arguments
                // SUBSTR runs to the end of the string.
                ret.ii("SUBSTR(");
                ret.ii(CastExpression(args.u(0), "STRING"));
                ret.ii(", ").ii(CastExpression(args.u(1), "INT64"));
                if (args.E() == 3)
                {
                    ret.ii(", ").ii(CastExpression(args.u(2), "INT64"));
                }
                ret.ii(")");
            }
            else if (functionName.Equals("startswith"))
            {
                if (args.E() != 2)
                {
                    throw new Bu("GoogleBigQuery", "STARTSWITH function requires three parameters");
                }

                // The layout is (value, prefix), and both sides are cast to STRING as STARTS_WITH
                // requires.
                ret.ii("STARTS_WITH(");
                ret.ii(CastExpression(args.u(0), "STRING"));
                ret.ii(", ").ii(CastExpression(args.u(1), "STRING"));
                ret.ii(")");
            }
            else if (functionName.Equals("endswith"))
            {
                if (args.E() != 2)
                {
                    throw new Bu("GoogleBigQuery", "ENDSWITH function requires three parameters");
                }

                ret.ii("ENDS_WITH(");
                ret.ii(CastExpression(args.u(0), "STRING"));
                ret.ii(", ").ii(CastExpression(args.u(1), "STRING"));
                ret.ii(")");
            }
            else if (functionName.Equals("space"))
            {
                if (args.E() != 1)
                {
                    throw new Bu("GoogleBigQuery", "SPACE function requires one parameter");
                }

                // SPACE(n) becomes n repeated blanks through REPEAT.
                ret.ii("REPEAT(' ', ");
                ret.ii(CastExpression(args.u(0), "INT64"));
                ret.ii(")");
            }
            else if (functionName.Equals("len"))
            {
                if (args.E() != 1)
                {
                    throw new Bu("GoogleBigQuery", "LEN function requires one parameter");
                }

                ret.ii("LENGTH(");
                ret.ii(CastExpression(args.u(0), "STRING"));
                ret.ii(")");
            }
            else if (functionName.Equals("contains"))
            {
                if (args.E() != 2)
                {
                    throw new Bu("GoogleBigQuery", "CONTAINS function requires one parameter");
                }

                // STRPOS returns 0 when the second string does not occur in the first, so the
                // comparison turns the position into a boolean.
                ret.ii("(STRPOS(");
                ret.ii(CastExpression(args.u(0), "STRING"));
                ret.ii(",").ii(CastExpression(args.u(1), "STRING"));
                ret.ii(")!=0)");
            }
            // CONCAT
            else if (functionName.Equals("concat"))
            {
                ret.ii(TranslateConcat(function));
            }
            // LOCATE , POSITION
            // LOCATE( string_expression_1 , string_expression_2 [ , start ] )
            // STRPOS(string_expression, substring)
            else if (functionName.Equals("locate") || functionName.Equals("position"))
            {
                ret.ii(TranslateLocate(function));
            }
            // negate
            else if (functionName.Equals("negate"))
            {
                if (args.E() != 1)
                {
                    throw new Bu("GoogleBigQuery", "NEGATE function requires one parameter");
                }

                // The extra parentheses keep the minus applied to the whole operand, so a - b
                // gives -(a - b).
                ret.ii("-(").ii(translator.oK(args.u(0))).ii(")");
            }
            // stdev
            else if (functionName.Equals("stdev"))
            {
                if (args.E() != 1)
                {
                    throw new Bu("GoogleBigQuery", "STDEV function requires one parameter");
                }

                // STDEV maps to BigQuery STDDEV, the sample form, while STDEVP below maps to the
                // population form; VAR and VARP pair up the same way.
                ret.ii("STDDEV(").ii(translator.oK(args.u(0))).ii(")");
            }
            // stdevp
            else if (functionName.Equals("stdevp"))
            {
                if (args.E() != 1)
                {
                    throw new Bu("GoogleBigQuery", "STDEVP function requires one parameter");
                }

                ret.ii("STDDEV_POP(").ii(translator.oK(args.u(0))).ii(")");
            }
            // var
            else if (functionName.Equals("var"))
            {
                if (args.E() != 1)
                {
                    throw new Bu("GoogleBigQuery", "VAR function requires one parameter");
                }

                ret.ii("VARIANCE(").ii(translator.oK(args.u(0))).ii(")");
            }
            // varp
            else if (functionName.Equals("varp"))
            {
                if (args.E() != 1)
                {
                    throw new Bu("GoogleBigQuery", "VARP function requires one parameter");
                }

                ret.ii("VAR_POP(").ii(translator.oK(args.u(0))).ii(")");
            }
            // cot
            else if (functionName.Equals("cot"))
            {
                if (args.E() != 1)
                {
                    throw new Bu("GoogleBigQuery", "COT function requires one parameter");
                }

                // The operand text is written twice; the CASE returns NULL where TAN is zero
                // instead of evaluating 1 / 0.
                ret.ii("(CASE WHEN TAN(").ii(translator.oK(args.u(0))).ii(") = 0 THEN NULL ");
                ret.ii("ELSE 1 / TAN(").ii(translator.oK(args.u(0))).ii(") END)");
            }
            // square
            else if (functionName.Equals("square"))
            {
                if (args.E() != 1)
                {
                    throw new Bu("GoogleBigQuery", "SQUARE function requires one parameter");
                }

                // The operand text is repeated rather than passed to a power function, so x
                // becomes (x*x).
                temp = translator.oK(args.u(0));
                ret.ii("(").ii(temp).ii("*").ii(temp).ii(")");
            }
            // sqrt
            else if (functionName.Equals("sqrt"))
            {
                if (args.E() != 1)
                {
                    throw new Bu("GoogleBigQuery", "SQRT function requires one parameter");
                }

                temp = translator.oK(args.u(0));
                // A negative operand gives NULL instead of reaching SQRT; the operand text appears
                // twice in the output.
                ret.ii("(CASE WHEN ").ii(temp).ii(" < 0 THEN NULL ");
                ret.ii("ELSE SQRT(").ii(temp).ii(") END)");
            }
            // pi
            else if (functionName.Equals("pi"))
            {
                if (args.E() != 0)
                {
                    throw new Bu("GoogleBigQuery", "PI function requires no parameters");
                }

                // A fixed ten-decimal constant is emitted instead of a function call, and the same
                // constant is used by RADIANS and DEGREES below.
                ret.ii("3.1415926535");
            }
            // radians
            else if (functionName.Equals("radians"))
            {
                if (args.E() != 1)
                {
                    throw new Bu("GoogleBigQuery", "RADIANS function requires no parameters");
                }

                // The operand is cast to FLOAT64 first, so 180 gives (CAST(180 AS FLOAT64) *
                // 3.1415926535 / 180), which is about 3.1415926535.
                ret.ii("(").ii(CastExpression(args.u(0), "FLOAT64"));
                ret.ii(" * 3.1415926535 / 180)");
            }
            // degrees
            else if (functionName.Equals("degrees"))
            {
                if (args.E() != 1)
                {
                    throw new Bu("GoogleBigQuery", "DEGREES function requires no parameters");
                }

                ret.ii("(").ii(CastExpression(args.u(0), "FLOAT64"));
                ret.ii(" * 180 / 3.1415926535)");
            }
            // cast
            else if (functionName.Equals("cast"))
            {
                ret.ii(TranslateCast(function));
            }
            else if (functionName.Equals("iif"))
            {
                if (args.E() != 3)
                {
                    throw new Bu("GoogleBigQuery", "IIF function requires 3 parameters");
                }

                // IIF(cond, a, b) maps to BigQuery IF with the arguments in the same order.
                ret.ii("IF(");
                ret.ii(translator.oK(args.u(0)));
                ret.ii(", ");
                ret.ii(translator.oK(args.u(1)));
                ret.ii(", ");
                ret.ii(translator.oK(args.u(2)));
                ret.ii(")");
            }
            // trim
            else if (functionName.Equals("trim"))
            {
                if (args.E() != 3 && args.E() != 2)
                {
                    throw new Bu("GoogleBigQuery", "TRIM function requires 2 or 3 parameters");
                }

                // The first argument's text names the side to trim, with both as the default;
                // leading gives LTRIM, trailing gives RTRIM, and any other text gives TRIM on both
                // sides.
                string direction = args.u(0).jB().r("both").ToLower();
                if (direction.Equals("leading"))
                {
                    ret.ii("LTRIM(");
                }
                else if (direction.Equals("trailing"))
                {
                    ret.ii("RTRIM(");
                }
                else
                {
                    ret.ii("TRIM(");
                }

                int toTrimIndex = -1;
                int trimCharsIndex = -1;
                // With three arguments the layout is (direction, characters, value), and the
                // characters are used only when the middle argument is not null; with two it is
                // (direction, value), and the default whitespace trim applies.
                if (args.E() == 3)
                {
                    toTrimIndex = 2;
                    if (args.u(1) != null)
                    {
                        trimCharsIndex = 1;
                    }
                }
                else if (args.E() == 2)
                {
                    toTrimIndex = 1;
                }

                // The value goes first and the optional character set second, which is the order
                // BigQuery TRIM, LTRIM and RTRIM take.
                ret.ii(CastExpression(args.u(toTrimIndex), "STRING"));
                if (trimCharsIndex != -1)
                {
                    ret.ii(", ");
                    ret.ii(CastExpression(args.u(trimCharsIndex), "STRING"));
                }

                ret.ii(")");
            }
            else
            {
                // A name that matches no branch throws nothing here; the result is whatever ret
                // holds after ret.J(0).
                ret.J(0);
            }

            return ret.ToString();
        }

        // NormalizeDatePart : Translate date part names for date and time functions
        private string NormalizeDatePart(string v)
        {
            // Matching is case-insensitive because the name is lowercased first; the result is
            // always one of the uppercase names below, or an exception.
            v = v.ToLower();

            if (v.Equals("year") || v.Equals("yy") || v.Equals("yyyy"))
            {
                return "YEAR";
            }
            else if (v.Equals("quarter") || v.Equals("qq") || v.Equals("q"))
            {
                return "QUARTER";
            }
            else if (v.Equals("month") || v.Equals("mm") || v.Equals("m"))
            {
                return "MONTH";
            }
            else if (v.Equals("dayofyear") || v.Equals("dy") || v.Equals("y"))
            {
                // The single letter y means day of year, not year, and m means month, not minute,
                // which is n.
                return "DAYOFYEAR";
            }
            else if (v.Equals("day") || v.Equals("dd") || v.Equals("d") || v.Equals("dayofmonth"))
            {
                return "DAY";
            }
            else if (v.Equals("week") || v.Equals("wk") || v.Equals("ww"))
            {
                return "WEEK";
            }
            else if (v.Equals("weekday") || v.Equals("dw") || v.Equals("dayofweek"))
            {
                return "DAYOFWEEK";
            }
            else if (v.Equals("hour") || v.Equals("hh"))
            {
                return "HOUR";
            }
            else if (v.Equals("minute") || v.Equals("mi") || v.Equals("n"))
            {
                return "MINUTE";
            }
            else if (v.Equals("second") || v.Equals("ss") || v.Equals("s"))
            {
                return "SECOND";
            }
            else if (v.Equals("millisecond") || v.Equals("ms"))
            {
                return "MILLISECOND";
            }
            else if (v.Equals("microsecond") || v.Equals("mcs"))
            {
                return "MICROSECOND";
            }
            else if (v.Equals("iso_week") || v.Equals("isowk") || v.Equals("isoww") || v.Equals("isoweek"))
            {
                return "ISOWEEK";
            }
            else if (v.Equals("isoyear"))
            {
                return "ISOYEAR";
            }
            else
            {
                // Any unknown alias throws, and this is the single place where an unsupported part
                // is reported for EXTRACT, DATEADD, DATEDIFF, DATE_TRUNC2 and DATENAME.
                throw new Bu("GoogleBigQuery", "DATEPART does not support part " + v);
            }
        }

        // GetDatePartName : Convert the date-part argument to a string
        private static string GetDatePartName(NPe expression)
        {
            // Only two argument forms are accepted: an Nxv, whose E() text is lowercased, and an
            // NIA literal, whose g() text is returned unchanged; any other expression throws.
            string ret;
            if (expression is Nxv)
            {
                // Name: '<stringValue>'
                ret = ((Nxv)expression).E().ToLower();
            }
            else if (expression is NIA)
            {
                // 'stringValue'
                ret = ((NIA)expression).g();
            }
            else
            {
                throw new Bu("GoogleBigQuery", "Unable to convert date function: Cannot extract date-part from first argument");
            }

            return ret;
        }

        // CheckDatePartName : Accept a date part written as a name, optionally followed by (name)
        private static string CheckDatePartName(string part)
        {
            // The part must be one identifier, optionally followed by one parenthesized
            // identifier, with surrounding whitespace allowed: day and week(monday) pass, while
            // day, hour or 1day throw; \z anchors at the very end so a trailing newline is
            // rejected; the text is returned unchanged, whitespace included.
            if (part == null || !Regex.IsMatch(part, @"^\s*[A-Za-z_][A-Za-z0-9_]*\s*(\(\s*[A-Za-z_][A-Za-z0-9_]*\s*\))?\s*\z"))
            {
                throw new Bu("GoogleBigQuery", "Unsupported date part " + part);
            }

            return part;
        }
    }
}
