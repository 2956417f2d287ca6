/*
 * Translates date-part names, rewrites and binds query parameters, maps column types, converts
 * interval text to seconds, and caches statement results and column metadata. OzS walks a parsed
 * statement, turning named @parameters into numbered $n markers and translating string literals,
 * and its q method then orders supplied values by those numbers. OzG holds one active Ozz at a
 * time and, when its own parse step fails, can replace a SELECT * FROM NativeQuery('...') query
 * with the literal SQL. Ozb asks OzG for that active Ozz to describe result columns, reusing them
 * until the parameter values hash differently. OzF decides how each column type is named and how
 * interval text becomes numbers or TimeSpan values.
 */
namespace frp240r
{
    using System;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Holds a fixed table from date-part names to their quoted part, arithmetic unit, multiplier
    /// and truncation part; O falls back to an identity mapping for names not in the table.
    /// </summary>
    internal sealed class Ozl
    {
        /// <summary>
        /// Filled once by the static constructor and only read afterwards; keys are lowercase and
        /// unquoted, matching what O looks up.
        /// </summary>
        private static TNV<string, ef> datePartMap;

        static Ozl()
        {
            datePartMap = new TNV<string, ef>();
            // Quarter is expressed as 3 months for arithmetic, and its truncation part stays
            // 'quarter', as for sql_tsi_quarter below.
            datePartMap.u("quarter", new ef("'quarter'", "month", 3, "'quarter'"));
            // These two parts extract as 'dow' and 'doy' but still step and truncate by whole
            // days.
            datePartMap.u("weekday", new ef("'dow'", "day", 1, "'day'"));
            datePartMap.u("dayofyear", new ef("'doy'", "day", 1, "'day'"));
            datePartMap.u("sql_tsi_frac_second", new ef("'ms'", "ms", 1, "'ms'"));
            datePartMap.u("sql_tsi_second", new ef("'second'", "second", 1, "'second'"));
            datePartMap.u("sql_tsi_minute", new ef("'minute'", "minute", 1, "'minute'"));
            datePartMap.u("sql_tsi_hour", new ef("'hour'", "hour", 1, "'hour'"));
            datePartMap.u("sql_tsi_day", new ef("'day'", "day", 1, "'day'"));
            datePartMap.u("sql_tsi_week", new ef("'week'", "week", 1, "'week'"));
            datePartMap.u("sql_tsi_month", new ef("'month'", "month", 1, "'month'"));
            datePartMap.u("sql_tsi_quarter", new ef("'quarter'", "month", 3, "'quarter'"));
            datePartMap.u("sql_tsi_year", new ef("'year'", "year", 1, "'year'"));
        }

        /// <summary>
        /// The lookup key is the lowercased name with quotes removed and unit aliases applied. For
        /// example "mm" becomes "month", which is not a key, so the fallback builds ef("mm", "mm",
        /// 1, "mm"): part "'mm'", unit "month", multiplier 1 and truncation part "'mm'".
        /// "SQL_TSI_QUARTER" hits the table instead, giving part "'quarter'", unit "month" and
        /// multiplier 3. The fallback uses datePart as given, not the lowercased copy.
        /// </summary>
        internal static ef O(string datePart)
        {
            ef mapped = datePartMap.t(ef.n(datePart.ToLower()));
            ef result = mapped == null ? new ef(datePart, datePart, 1, datePart) : mapped;
            return result;
        }

        /// <summary>
        /// Immutable description of one date part: every field is set in the constructor, with both
        /// part strings quoted and the unit passed through the alias table.
        /// </summary>
        internal sealed class ef
        {
            private string datePart;
            private string unit;
            private int multiplier;
            private string truncatePart;
            /// <summary>
            /// Short unit abbreviations mapped to full unit names; only exact keys are replaced and
            /// anything else passes through unchanged.
            /// </summary>
            private static TNV<string, string> unitAliases;

            static ef()
            {
                unitAliases = new TNV<string, string>();
                unitAliases.u("yyyy", "year");
                unitAliases.u("yy", "year");
                unitAliases.u("mm", "month");
                unitAliases.u("dy", "day");
                unitAliases.u("y", "day");
                unitAliases.u("wi", "week");
                unitAliases.u("wk", "week");
                unitAliases.u("hh", "hour");
                unitAliases.u("mi", "minute");
                unitAliases.u("n", "minute");
                unitAliases.u("ss", "second");
                unitAliases.u("s", "second");
                unitAliases.u("ms", "millisecond");
            }

            /// <summary>
            /// Removes every single quote before the alias lookup, so "'yy'" and "yy" both give
            /// "year". A null name becomes the text "n/a", and names with no alias come back
            /// without their quotes.
            /// </summary>
            public static string n(string name)
            {
                string cleaned = name == null ? "n/a" : name.Replace("'", "");
                string resolved = unitAliases.ContainsKey((object)cleaned) ? unitAliases.t(cleaned) : cleaned;
                return resolved;
            }

            /// <summary>
            /// Text already starting with a quote is kept as is, so quoting is not applied twice;
            /// otherwise quotes are added on both sides, so day becomes 'day'.
            /// </summary>
            private static string Quote(string text)
            {
                string quoted = text != null && text.StartsWith("'") ? text : "'" + text + "'";
                return quoted;
            }

            /// <summary>
            /// The unit goes through n, so it is stored unquoted and alias-resolved, while both
            /// part strings are stored quoted.
            /// </summary>
            public ef(string datePart, string unit, int multiplier, string truncatePart)
            {
                this.datePart = Quote(datePart);
                this.unit = n(unit);
                this.multiplier = multiplier;
                this.truncatePart = Quote(truncatePart);
            }

            public string n()
            {
                string value = datePart;
                return value;
            }

            public string P()
            {
                string value = unit;
                return value;
            }

            public int q()
            {
                int value = multiplier;
                return value;
            }

            public string B()
            {
                string value = truncatePart;
                return value;
            }
        }
    }

    /// <summary>
    /// Command that tracks a single active statement and, after a failed parse, tries to turn a
    /// NativeQuery call into the raw SQL it wraps.
    /// </summary>
    internal class OzG : qN
    {
        /// <summary>
        /// The statement most recently set through B; Ozb reads it through t to describe result
        /// columns.
        /// </summary>
        private Ozz activeStatement;

        /// <summary>
        /// Called only from the constructor, after QQ returns false. The first checks return
        /// quietly. A FROM NativeQuery source with anything beyond a single plain select-list entry
        /// throws. Only a single literal argument of kind 2 leads to the rewrite.
        /// </summary>
        private static void ApplyNativeQuery(TOE query)
        {
            JzM statement = query.n();
            // Only a statement with no cfd value, of kind 1, whose body is a JzP select, is
            // considered; any other statement returns with the query unchanged.
            if (statement.cfd != null)
            {
                return;
            }

            if (statement.R() != (TdX)1)
            {
                return;
            }

            JzX body = statement.E();
            if (!(body is JzP))
            {
                return;
            }

            JzP select = (JzP)body;
            JzF source = select.Cb();
            // The source must pass PP and its name must match NativeQuery as cJ.DE compares them.
            if (source == null || !source.PP() || !cJ.DE(source.k(), "NativeQuery"))
            {
                return;
            }

            // True only for a select with a single select-list entry that passes W and with every
            // other clause absent or empty, which the error text describes as SELECT * FROM
            // NativeQuery().
            bool selectsAll = select.Cm() == null && !select.CU() && select.CC().q() == 1 && ((JzX)select).W() && (select.mF() == null || select.mF().q() <= 0) && select.a() == null && (select.mG() == null || select.mG().q() <= 0) && (((JbN)select).s() == null || ((JbN)select).s().q() <= 0) && select.V() == null && select.x() == null;
            if (!selectsAll)
            {
                throw new Exception("The query cannot be executed. When NativeQuery is used, only SELECT * FROM NativeQuery() is allowed.");
            }

            // These argument checks run after the shape test, so a correct SELECT * FROM
            // NativeQuery() with no argument, several arguments or a non-literal argument returns
            // without error and without rewriting.
            JFY<Jbl> arguments = source.M().P();
            if (arguments == null || arguments.q() != 1)
            {
                return;
            }

            TdM literal = arguments.O(0).Cw();
            if (literal == null || literal.s() != (Tdr)2)
            {
                return;
            }

            // The literal's text becomes the whole statement; "Unrecognized query" is the fallback
            // handed to bQ.
            string nativeSql = literal.bQ("Unrecognized query");
            Jzc nativeStatement = new Jzc(new Tdd(nativeSql), (EV)null);
            // The query is replaced by a kind-0 statement that carries the SQL both as text and as
            // a Jzc, so later steps see the native SQL rather than the function call.
            query.t(new JzM(nativeSql, (JbN)nativeStatement, (TdX)0));
        }

        /// <summary>
        /// QQ runs first; the NativeQuery rewrite is attempted only when it returns false, using
        /// the query from Qi.
        /// </summary>
        public OzG(qO a, TOE c) : base(a, c)
        {
            bool parsed = QQ();
            if (!parsed)
            {
                ApplyNativeQuery(Qi());
            }
        }

        /// <summary>
        /// Switching to a different statement calls JA on the previous one first; setting the same
        /// instance again, or setting the first one, calls nothing.
        /// </summary>
        public void B(Ozz statement)
        {
            bool unchanged = activeStatement == null || (object)activeStatement == (object)statement;
            if (!unchanged)
            {
                activeStatement.JA();
            }

            activeStatement = statement;
        }

        public Ozz t()
        {
            Ozz statement = activeStatement;
            return statement;
        }
    }

    /// <summary>
    /// Column-metadata source for OzG that keeps the columns of the last describe and redoes it
    /// only when the parameter values change.
    /// </summary>
    internal class Ozb : TOO
    {
        private OzG command;
        private OGP parameterConverter;
        private TTz[] cachedColumns;
        /// <summary>
        /// Starts at 0 and is overwritten by every ParametersChanged call, so each call compares
        /// against the parameters of the previous call.
        /// </summary>
        private int lastParameterHash = 0;

        /// <summary>
        /// The base receives an empty column array; mC supplies the real columns.
        /// </summary>
        public Ozb(OzG command, OGP parameterConverter) : base(new TTz[0], null)
        {
            this.command = command;
            this.parameterConverter = parameterConverter;
        }

        private TTz[] CacheColumns(TJz[] columns)
        {
            cachedColumns = TTG.t(columns);
            TTz[] result = cachedColumns;
            return result;
        }

        /// <summary>
        /// Folds each non-null parameter's value and name into a running hash that starts at 1, and
        /// reports whether it differs from the stored one; a null value adds 0.
        /// </summary>
        private bool ParametersChanged(TOV parameters)
        {
            int hash = 1;
            bool changed;
            try
            {
                JFV<TOu> items = parameters.P();
                try
                {
                    while (items.MoveNext())
                    {
                        TOu item = items.get_Current();
                        if (item == null)
                        {
                            continue;
                        }

                        object value = item.mw();
                        string name = item.mm();
                        // With one parameter whose value hashes to v and whose name hashes to h,
                        // the hash is 31 * 1 + v + h. An empty list keeps 1, which differs from
                        // the initial 0, so the very first call reports a change.
                        hash = 31 * hash + (value == null ? 0 : value.GetHashCode()) + name.GetHashCode();
                    }
                }
                finally
                {
                    if (items != null)
                    {
                        ((IDisposable)items).Dispose();
                    }
                }

                changed = lastParameterHash != hash;
            }
            finally
            {
                // Stored in finally so the new hash replaces the old one even if enumeration
                // throws.
                lastParameterHash = hash;
            }

            return changed;
        }

        /// <summary>
        /// Returns the cached columns when the parameter hash is unchanged and a cache exists.
        /// Otherwise it converts the parameters, binds them to the active statement in mode 2 and
        /// caches that statement's Je columns.
        /// </summary>
        public override TTz[] mC()
        {
            TOV parameters = command.Qy();
            Ozz statement;
            TJz[] columns;
            TTz[] result;
            // ParametersChanged is evaluated first, so the stored hash is updated on every call
            // even when the cache is empty.
            bool refresh = this.ParametersChanged(parameters) || cachedColumns == null;
            if (!refresh)
            {
                result = cachedColumns;
            }
            else
            {
                // The converted list, not the one from Qy, is what gets bound; the hash above was
                // taken from the unconverted list.
                parameters = parameterConverter.c(parameters, command.Qi().n(), true);
                statement = command.t();
                statement.a(parameters, 2, false);
                columns = statement.Je();
                result = CacheColumns(columns);
            }

            return result;
        }
    }

    /// <summary>
    /// Type-mapping rules: predicates that classify columns by type code and "native type"
    /// property, type-name reporting, a fixed ODBC type table, and conversion of interval text into
    /// seconds, narrower integers or TimeSpan values.
    /// </summary>
    internal class OzF : JJG
    {
        /// <summary>
        /// Length of the converter table.
        /// </summary>
        public static int w;
        /// <summary>
        /// Offset added to a type code to index the converter table, so codes from -99 upward land
        /// at non-negative indexes; -99 lands at 1.
        /// </summary>
        public static int b;
        public static string duj;
        public static string duk;
        private static HashSet<string> nativeTypeNames;
        private static System.Text.RegularExpressions.Regex intervalPattern;
        private static System.Text.RegularExpressions.Regex unitValuePattern;
        private static System.Text.RegularExpressions.Regex timePattern;
        private static int[] unitSeconds;
        private bool passNativeTypeNames;
        private static ValueConverter[] converters;
        private static TTK[] odbcTypeInfos;

        static OzF()
        {
            w = 2200;
            b = 100;
            // The interval native type names that x accepts, chosen once from Olc.K; when it is
            // false both are "interval".
            duj = Olc.K ? "intervaly2m" : "interval";
            duk = Olc.K ? "intervald2s" : "interval";
            nativeTypeNames = new HashSet<string>();
            // Four optional parts in order, anchored at the start: signed years, months, days and
            // an hh:mm:ss time. Groups 1 to 4 are matched by position in ParseIntervalSeconds and
            // ParseIntervalComponent.
            intervalPattern = new System.Text.RegularExpressions.Regex("^([-,+]?\\d+\\s*year[s]?)?\\s*([-,+]?\\d+\\s*mon[s]?)?\\s*([-,+]?\\d+\\s*day[s]?)?\\s*([+,-]?\\d{2,}:\\d{2}:\\d{2})?\\b");
            unitValuePattern = new System.Text.RegularExpressions.Regex("^(\\d+)(\\s*\\D+)\\b");
            timePattern = new System.Text.RegularExpressions.Regex("^(\\d{2,}):(\\d{2}):(\\d{2})\\b");
            // Seconds per year, month, day, hour, minute and second in that order, with a month
            // taken as 30 days and a year as 360 days. Index i - 1 serves regex group i, and the
            // time group uses indexes 3 to 5.
            unitSeconds = new int[] { 31104000, 2592000, 86400, 3600, 60, 1 };
            converters = new ValueConverter[w];
            // Codes without an entry stay null, and lF then returns null for them.
            converters[-99 + b] = ValueConverter.Span;
            converters[13 + b] = ValueConverter.Span;
            converters[16 + b] = ValueConverter.PassThrough;
            converters[12 + b] = ValueConverter.Seconds;
            converters[11 + b] = ValueConverter.Int32Seconds;
            converters[10 + b] = ValueConverter.Int16Seconds;
            converters[14 + b] = ValueConverter.ByteSeconds;
            converters[17 + b] = ValueConverter.Span;
            converters[6 + b] = ValueConverter.EmptyDateTime;
            // Native type names that yJ reports, uppercased, for columns whose type code is not
            // -99 when passNativeTypeNames is off.
            nativeTypeNames.Add("timetz");
            nativeTypeNames.Add("geometry");
            nativeTypeNames.Add("super");
            nativeTypeNames.Add("point");
            nativeTypeNames.Add("line");
            nativeTypeNames.Add("lseg");
            nativeTypeNames.Add("box");
            nativeTypeNames.Add("path");
            nativeTypeNames.Add("polygon");
            nativeTypeNames.Add("circle");
            // Returned by yw in odbc mode only; several type names appear more than once with
            // different second arguments.
            TTK[] typeInfos = new TTK[25];
            typeInfos[0] = new TTK("int8", 12, 19, (string)null, (string)null, (string)null, 1, new bool?(false), 2, new bool?(false), new bool?(false), new bool?(false), (string)null, new int?(0), new int?(0), -5, default(int?), new int?(10), new int?(0));
            typeInfos[1] = new TTK("bool", 3, 5, "'", "'", (string)null, 1, new bool?(false), 2, default(bool?), new bool?(false), new bool?(false), (string)null, new int?(0), new int?(0), 12, default(int?), default(int?), new int?(0));
            typeInfos[2] = new TTK("char", 16, 255, "'", "'", "max. length", 1, new bool?(true), 3, default(bool?), new bool?(false), default(bool?), (string)null, default(int?), default(int?), -8, default(int?), default(int?), new int?(0));
            typeInfos[3] = new TTK("date", 5, 10, "'", "'", (string)null, 1, new bool?(false), 2, default(bool?), new bool?(false), new bool?(false), (string)null, default(int?), default(int?), 9, new int?(1), default(int?), new int?(0));
            typeInfos[4] = new TTK("date", 5, 10, "'", "'", (string)null, 1, new bool?(false), 2, default(bool?), new bool?(false), new bool?(false), (string)null, default(int?), default(int?), 9, new int?(1), default(int?), new int?(0));
            typeInfos[5] = new TTK("numeric", 7, 28, (string)null, (string)null, "precision, scale", 1, new bool?(false), 2, new bool?(false), new bool?(false), new bool?(false), (string)null, new int?(0), new int?(6), 2, default(int?), new int?(10), new int?(0));
            typeInfos[6] = new TTK("float8", 8, 17, (string)null, (string)null, (string)null, 1, new bool?(false), 2, new bool?(false), new bool?(false), new bool?(false), (string)null, new int?(0), new int?(0), 6, default(int?), new int?(10), new int?(0));
            typeInfos[7] = new TTK("float8", 15, 17, (string)null, (string)null, (string)null, 1, new bool?(false), 2, new bool?(false), new bool?(false), new bool?(false), (string)null, new int?(0), new int?(0), 6, default(int?), new int?(10), new int?(0));
            typeInfos[8] = new TTK("int4", 11, 10, (string)null, (string)null, (string)null, 1, new bool?(false), 2, new bool?(false), new bool?(false), new bool?(false), (string)null, new int?(0), new int?(0), 4, default(int?), new int?(10), new int?(0));
            typeInfos[9] = new TTK("bytea", 1, -4, "'", "'", (string)null, 1, new bool?(false), 2, default(bool?), new bool?(false), default(bool?), (string)null, default(int?), default(int?), -4, default(int?), default(int?), new int?(0));
            typeInfos[10] = new TTK("text", 16, 8190, "'", "'", (string)null, 1, new bool?(true), 3, default(bool?), new bool?(false), default(bool?), (string)null, default(int?), default(int?), -10, default(int?), default(int?), new int?(0));
            typeInfos[11] = new TTK("numeric", 21, 28, (string)null, (string)null, "precision, scale", 1, new bool?(false), 2, new bool?(false), new bool?(false), new bool?(false), (string)null, new int?(0), new int?(6), 2, default(int?), new int?(10), new int?(0));
            typeInfos[12] = new TTK("float4", 15, 9, (string)null, (string)null, (string)null, 1, new bool?(false), 2, new bool?(false), new bool?(false), new bool?(false), (string)null, new int?(0), new int?(0), 7, default(int?), new int?(10), new int?(0));
            typeInfos[13] = new TTK("int2", 10, 5, (string)null, (string)null, (string)null, 1, new bool?(false), 2, new bool?(false), new bool?(false), new bool?(false), (string)null, new int?(0), new int?(0), 5, default(int?), new int?(10), new int?(0));
            typeInfos[14] = new TTK("time", 17, 8, "'", "'", (string)null, 1, new bool?(false), 2, default(bool?), new bool?(false), new bool?(false), (string)null, default(int?), default(int?), 9, new int?(2), default(int?), new int?(0));
            typeInfos[15] = new TTK("timestamptz", 6, 26, "'", "'", (string)null, 1, new bool?(false), 2, default(bool?), new bool?(false), new bool?(false), (string)null, new int?(0), new int?(38), 9, new int?(3), default(int?), new int?(0));
            typeInfos[16] = new TTK("time", 17, 8, "'", "'", (string)null, 1, new bool?(false), 2, default(bool?), new bool?(false), new bool?(false), (string)null, default(int?), default(int?), 9, new int?(2), default(int?), new int?(0));
            typeInfos[17] = new TTK("timestamptz", 6, 26, "'", "'", (string)null, 1, new bool?(false), 2, default(bool?), new bool?(false), new bool?(false), (string)null, new int?(0), new int?(38), 9, new int?(3), default(int?), new int?(0));
            typeInfos[18] = new TTK("int2", 14, 5, (string)null, (string)null, (string)null, 1, new bool?(false), 2, new bool?(false), new bool?(false), new bool?(false), (string)null, new int?(0), new int?(0), 5, default(int?), new int?(10), new int?(0));
            typeInfos[19] = new TTK("bytea", 1, -4, "'", "'", (string)null, 1, new bool?(false), 2, default(bool?), new bool?(false), default(bool?), (string)null, default(int?), default(int?), -4, default(int?), default(int?), new int?(0));
            typeInfos[20] = new TTK("varchar", 16, 255, "'", "'", "max. length", 1, new bool?(true), 3, default(bool?), new bool?(false), default(bool?), (string)null, default(int?), default(int?), -9, default(int?), default(int?), new int?(0));
            typeInfos[21] = new TTK("char", 16, 255, "'", "'", "max. length", 1, new bool?(true), 3, default(bool?), new bool?(false), default(bool?), (string)null, default(int?), default(int?), -8, default(int?), default(int?), new int?(0));
            typeInfos[22] = new TTK("varchar", 16, 255, "'", "'", "max. length", 1, new bool?(true), 3, default(bool?), new bool?(false), default(bool?), (string)null, default(int?), default(int?), -9, default(int?), default(int?), new int?(0));
            typeInfos[23] = new TTK("text", 16, 8190, "'", "'", (string)null, 1, new bool?(true), 3, default(bool?), new bool?(false), default(bool?), (string)null, default(int?), default(int?), -10, default(int?), default(int?), new int?(0));
            typeInfos[24] = new TTK("uuid", 9, 37, "'", "'", (string)null, 1, new bool?(false), 2, default(bool?), new bool?(false), default(bool?), (string)null, default(int?), default(int?), -11, default(int?), default(int?), new int?(0));
            odbcTypeInfos = typeInfos;
        }

        /// <summary>
        /// Type code 16 whose native type equals either interval name; Jy uses this as its answer.
        /// </summary>
        public static bool x(TJz column)
        {
            bool result = column.W() == 16 && (HasNativeType(column, duj) || HasNativeType(column, duk));
            return result;
        }

        public static bool P(TJz column)
        {
            bool result = column.W() == 7 && HasNativeType(column, "numeric");
            return result;
        }

        public static bool k(TJz column)
        {
            bool result = column.W() == 1 && HasNativeType(column, "bytea");
            return result;
        }

        public static bool Y(TJz column)
        {
            bool result = column.W() == 7 && HasNativeType(column, "money");
            return result;
        }

        public static bool R(TJz column)
        {
            bool result = column.W() == 6;
            return result;
        }

        public static bool W(TJz column)
        {
            bool result = column.W() == 5;
            return result;
        }

        public static bool n(TJz column)
        {
            bool result = column.W() == 1 && HasNativeType(column, "varbyte");
            return result;
        }

        /// <summary>
        /// Reads the column's "native type" property and compares it exactly and case-sensitively;
        /// a missing property gives false.
        /// </summary>
        private static bool HasNativeType(TJz column, string typeName)
        {
            string nativeType = column.bb("native type");
            bool result = nativeType != null && nativeType.Equals(typeName);
            return result;
        }

        /// <summary>
        /// Sums the signed seconds of each matched part, and text that does not match at all gives
        /// 0. For example "1 day 01:02:03" gives 86400 + 3723 = 90123, and "-2 days" gives -172800.
        /// </summary>
        private static long ParseIntervalSeconds(string text)
        {
            System.Text.RegularExpressions.Match match = intervalPattern.Match(text);
            if (!match.Success)
            {
                return 0L;
            }

            long total = 0L;
            System.Text.RegularExpressions.GroupCollection groups = match.Groups;
            // Group 0 is the whole match and is skipped; optional parts that did not match are
            // skipped too.
            for (int index = 1; index < groups.Count; index++)
            {
                System.Text.RegularExpressions.Group group = groups[index];
                if (group == null || !group.Success)
                {
                    continue;
                }

                string part = group.Value;
                // Only a leading minus flips the sign; a plus is dropped and counts as positive.
                // The sign applies to the whole component, so "-01:00:00" gives -3600.
                int sign = 1;
                if (part.StartsWith("+"))
                {
                    part = OKV.u(part, 1);
                }
                else if (part.StartsWith("-"))
                {
                    part = OKV.u(part, 1);
                    sign = -1;
                }

                total += sign * ParseIntervalComponent(index, part);
            }

            return total;
        }

        /// <summary>
        /// Groups 1 to 3 hold a number and a unit word, and only the number is used, times the
        /// seconds for that group; for "3 days" at group 3 that is 3 * 86400 = 259200. Group 4 is
        /// hh:mm:ss, and its fields are multiplied by the hour, minute and second entries.
        /// </summary>
        private static int ParseIntervalComponent(int groupIndex, string text)
        {
            System.Text.RegularExpressions.Match match = groupIndex >= 4 ? timePattern.Match(text) : unitValuePattern.Match(text);
            if (!match.Success)
            {
                return 0;
            }

            // Maps the regex group to its position in unitSeconds; for group 4 it starts at the
            // hour entry and advances once per time field.
            int unitIndex = groupIndex - 1;
            if (groupIndex < 4)
            {
                string value = match.Groups[1].Value;
                return int.Parse(value) * unitSeconds[unitIndex];
            }

            int seconds = 0;
            for (int part = 1; part < match.Groups.Count; part++)
            {
                string value = match.Groups[part].Value;
                seconds += int.Parse(value) * unitSeconds[unitIndex];
                unitIndex++;
            }

            return seconds;
        }

        /// <summary>
        /// When x() compares equal to "odbc" through cJ.DE the fixed table is returned; any other
        /// value uses the base class list.
        /// </summary>
        public override TTK[] yw()
        {
            TTK[] result;
            bool useBase = !cJ.DE("odbc", x());
            if (!useBase)
            {
                result = odbcTypeInfos;
            }
            else
            {
                result = base.yw();
            }

            return result;
        }

        /// <summary>
        /// For type code -99 the native type name is returned as is. Otherwise, with
        /// passNativeTypeNames on, the native name is returned unchanged. With it off, only names
        /// in nativeTypeNames are returned, uppercased: "geometry" gives "GEOMETRY", while "int4"
        /// or a missing name gives null.
        /// </summary>
        public override string yJ(TJz column)
        {
            string nativeType, result;
            bool known = !(column.W() == -99);
            if (!known)
            {
                result = column.bb("native type");
            }
            else
            {
                nativeType = column.bb("native type");
                known = !passNativeTypeNames;
                if (!known)
                {
                    result = nativeType;
                }
                else
                {
                    result = nativeType != null ? nativeTypeNames.Contains(nativeType) ? nativeType.ToUpper() : null : null;
                }
            }

            return result;
        }

        /// <summary>
        /// The second argument is not used.
        /// </summary>
        public override bool Jy(TJz column, int c)
        {
            bool result = x(column);
            return result;
        }

        /// <summary>
        /// A null value gives null. Otherwise the converter is chosen by typeCode + b: code 12
        /// lands at 112, the seconds converter, so "1 day" returns 86400 as a long, and code -99
        /// lands at 1 and returns a TimeSpan. A non-string value makes the cast throw
        /// InvalidCastException.
        /// </summary>
        public override object lF(object value, TJz column, int typeCode)
        {
            int index;
            ValueConverter converter;
            object result;
            bool hasValue = !(value == null);
            if (!hasValue)
            {
                result = null;
            }
            else
            {
                index = typeCode + b;
                // Indexes outside 1 to w - 1 give no converter, and thus a null result instead of
                // an out-of-range exception.
                converter = index > 0 && index < converters.Length ? converters[index] : null;
                result = converter == null ? null : converter.ConvertText((string)value);
            }

            return result;
        }

        /// <summary>
        /// Sets whether yJ passes native type names through unchanged.
        /// </summary>
        public void B(bool value)
        {
            passNativeTypeNames = value;
        }

        /// <summary>
        /// Converters hold no state, so one shared instance of each is stored here and reused
        /// across all table entries.
        /// </summary>
        private abstract class ValueConverter
        {
            public abstract object ConvertText(string text);

            public static PassThroughConverter PassThrough = new PassThroughConverter();
            public static SecondsConverter Seconds = new SecondsConverter();
            public static Int32SecondsConverter Int32Seconds = new Int32SecondsConverter();
            public static Int16SecondsConverter Int16Seconds = new Int16SecondsConverter();
            public static ByteSecondsConverter ByteSeconds = new ByteSecondsConverter();
            public static TimeSpanConverter Span = new TimeSpanConverter();
            public static EmptyDateTimeConverter EmptyDateTime = new EmptyDateTimeConverter();
        }

        private sealed class PassThroughConverter : ValueConverter
        {
            public override object ConvertText(string text)
            {
                object result = text;
                return result;
            }
        }

        private class SecondsConverter : ValueConverter
        {
            public override object ConvertText(string text)
            {
                long seconds = OzF.ParseIntervalSeconds(text);
                object result = seconds;
                return result;
            }
        }

        /// <summary>
        /// Same seconds total as the base converter, narrowed to int; the Int16 and byte variants
        /// below narrow to short and byte the same way.
        /// </summary>
        private sealed class Int32SecondsConverter : SecondsConverter
        {
            public override object ConvertText(string text)
            {
                long seconds = (long)base.ConvertText(text);
                object result = (int)seconds;
                return result;
            }
        }

        private sealed class Int16SecondsConverter : SecondsConverter
        {
            public override object ConvertText(string text)
            {
                long seconds = (long)base.ConvertText(text);
                object result = (short)seconds;
                return result;
            }
        }

        private sealed class ByteSecondsConverter : SecondsConverter
        {
            public override object ConvertText(string text)
            {
                long seconds = (long)base.ConvertText(text);
                object result = (byte)seconds;
                return result;
            }
        }

        private sealed class TimeSpanConverter : SecondsConverter
        {
            public override object ConvertText(string text)
            {
                long seconds = (long)base.ConvertText(text);
                // One second is 10,000,000 TimeSpan ticks of 100 nanoseconds, so 90 seconds
                // becomes 900,000,000 ticks.
                object result = new TimeSpan(seconds * 10000000L);
                return result;
            }
        }

        private sealed class EmptyDateTimeConverter : ValueConverter
        {
            /// <summary>
            /// The text is ignored; every non-null value becomes the default DateTime.
            /// </summary>
            public override object ConvertText(string text)
            {
                object result = (object)default(DateTime);
                return result;
            }
        }
    }

    /// <summary>
    /// Statement rewriter that replaces named parameters with numbered $n markers, records each
    /// name's number and type hints, and optionally translates string literals. It later arranges
    /// supplied parameter values in marker order.
    /// </summary>
    internal class OzS : Ed
    {
        private Jbl limitExpression;
        private Jbl offsetExpression;
        private OSN literalTranslator;
        /// <summary>
        /// Numbers start at 1 and grow by one per new name, so the nth distinct name becomes $n.
        /// </summary>
        private int nextParameterIndex = 1;
        /// <summary>
        /// Keyed by lowercased name without the leading @. Each value is { data type, marker
        /// number, in select list }, with -99 meaning no data type to apply.
        /// </summary>
        private TNV<string, object[]> parameters = new TNV<string, object[]>();
        private JFY<JFW> selectColumns = new JFY<JFW>();

        public OzS(OSN literalTranslator)
        {
            this.literalTranslator = literalTranslator;
        }

        /// <summary>
        /// Must run before the rewrite visits the tree, because ToPositionalParameter and JC
        /// compare against the recorded LIMIT and OFFSET expressions and select-list items by
        /// reference. Statements that are not JzP leave them unset.
        /// </summary>
        public void W(JbN statement)
        {
            if (!(statement is JzP))
            {
                return;
            }

            JzP select = (JzP)statement;
            limitExpression = select.V();
            offsetExpression = select.x();
            JFV<JbG> items = select.CC().P();
            try
            {
                while (items.MoveNext())
                {
                    JbG item = items.get_Current();
                    if (item is JFW)
                    {
                        selectColumns.Add((JFW)item);
                    }
                }
            }
            finally
            {
                if (items != null)
                {
                    ((IDisposable)items).Dispose();
                }
            }
        }

        private Tdc ToPositionalParameter(Jbl expression, bool inSelectList)
        {
            Tdc named = (Tdc)expression;
            string name = named.B();
            // Strips one leading @ unless cJ.vm rejects the name; the key is then lowercased, so
            // names match regardless of case.
            if (!cJ.vm(name) && name.StartsWith("@"))
            {
                name = OKV.u(name, 1);
            }

            string key = name.ToLower();
            object[] info;
            int index;
            if (parameters.ContainsKey((object)key))
            {
                info = parameters.t(key);
                index = (int)info[1];
            }
            else
            {
                index = nextParameterIndex++;
                info = new object[] { -99, index, inSelectList };
                parameters.u(key, info);
            }

            // A parameter used directly as the LIMIT or OFFSET expression gets data type 16, even
            // if it was first seen elsewhere.
            if ((object)limitExpression == (object)expression || (object)offsetExpression == (object)expression)
            {
                info[0] = 16;
            }

            Tdc positional = new Tdc("$" + System.Convert.ToString(index));
            return positional;
        }

        /// <summary>
        /// Select-list entries whose value is a parameter are rebuilt with the $n marker while
        /// keeping the entry's other parts; all other nodes go to the base visitor.
        /// </summary>
        protected override JbG JC(JbG a)
        {
            if (a is JFW)
            {
                Jbl value = ((JFW)a).CA();
                if (TJr.Y(value))
                {
                    bool inSelectList = false;
                    JFV<JFW> items = selectColumns.P();
                    try
                    {
                        while (items.MoveNext())
                        {
                            JFW item = items.get_Current();
                            // Identity comparison: only the exact entries recorded by W count as
                            // select-list parameters.
                            if ((object)item == (object)a)
                            {
                                inSelectList = true;
                                break;
                            }
                        }
                    }
                    finally
                    {
                        if (items != null)
                        {
                            ((IDisposable)items).Dispose();
                        }
                    }

                    Tdc parameter = ToPositionalParameter(value, inSelectList);
                    return new JFW(a.O(), parameter, a.x());
                }
            }

            return base.JC(a);
        }

        /// <summary>
        /// Parameters become $n markers without the select-list flag. String literals of kind 2
        /// that are Tdc nodes passing CS are run through the translator, and they are replaced only
        /// when the text changes.
        /// </summary>
        protected override Jbl JC(Jbl a)
        {
            if (TJr.Y(a))
            {
                return ToPositionalParameter(a, false);
            }

            if (literalTranslator != null && a is Tdc && a.CS())
            {
                TdM literal = a.Cw();
                if (literal.s() == (Tdr)2)
                {
                    string original = literal.bQ(null);
                    string translated = literalTranslator.O(original);
                    // string != compares contents, so an equal translation keeps the original
                    // node.
                    if (translated != original)
                    {
                        return new Tdc((Tdr)2, translated);
                    }
                }
            }

            return base.JC(a);
        }

        /// <summary>
        /// Checks that every recorded parameter name appears among the values; with strict off,
        /// missing names are ignored.
        /// </summary>
        public void P(TOV values, bool strict)
        {
            foreach (string name in parameters.t())
            {
                bool found = false;
                JFV<TOu> items = values.P();
                try
                {
                    while (items.MoveNext())
                    {
                        TOu item = items.get_Current();
                        if (item == null)
                        {
                            continue;
                        }

                        found = cJ.DE(item.mm(), name);
                        if (found)
                        {
                            break;
                        }
                    }
                }
                finally
                {
                    if (items != null)
                    {
                        ((IDisposable)items).Dispose();
                    }
                }

                if (!found && strict)
                {
                    throw new Exception("Unable to bind the parameter  @" + name);
                }
            }
        }

        /// <summary>
        /// Builds a list sized to the number of distinct names and puts each supplied value,
        /// cloned, at its marker number minus one, so the value for $2 goes to index 1. Names
        /// unknown to the rewrite are skipped. With strict on, a null entry or a name left unbound
        /// throws.
        /// </summary>
        public TOV q(TOV values, bool strict)
        {
            TOV bound = new TOV(parameters.f());
            bound.x(parameters.f());
            for (int index = 0; index < values.q(); index++)
            {
                TOu parameter = values.O(index);
                if (parameter == null)
                {
                    if (strict)
                    {
                        throw new Exception("Parameter with index '" + index + "' is not specified");
                    }

                    continue;
                }

                // Matched by lowercased name, as the keys were stored.
                string key = parameter.mm().ToLower();
                if (!parameters.ContainsKey((object)key))
                {
                    continue;
                }

                object[] info = parameters.t(key);
                int dataType = (int)info[0];
                int position = (int)info[1] - 1;
                // The clone is what gets changed and stored, so the caller's parameter objects
                // keep their settings.
                parameter = (TOu)parameter.mH();
                // A recorded data type, such as 16 for LIMIT or OFFSET, is applied with bm, and
                // then bU is given mN.
                if (dataType != -99)
                {
                    parameter.bm(dataType);
                    parameter.bU(parameter.mN());
                }

                bool inSelectList = (bool)info[2];
                if (inSelectList)
                {
                    parameter.bo(2);
                }

                bound.q(position, parameter);
            }

            // This final pass confirms that every name got a value.
            P(bound, strict);
            return bound;
        }
    }

    /// <summary>
    /// Statement that remembers its last bound parameters, last prepared result and update counts.
    /// It resets the base state only when the parameters no longer fit the cached result.
    /// </summary>
    internal class Ozz : OlS
    {
        private TOV boundParameters;
        private bool persistent;
        private int[] updateCounts;
        private YTu cachedResult;

        public Ozz(string sql, bool persistent, OGV connection, OSW settings) : base(sql, connection, settings)
        {
            this.persistent = persistent;
        }

        /// <summary>
        /// Only previous parameters with mo() 2 are compared. There is a change when the new list
        /// is shorter than that position, or when the new parameter at that index does not have
        /// mo() 2 or has a different mU(). The loop stops at the first change.
        /// </summary>
        private bool ParameterLayoutChanged(TOV parameters)
        {
            bool changed = false;
            for (int index = 0; index < boundParameters.q() && !changed; index++)
            {
                TOu previous = boundParameters.O(index);
                if (previous.mo() == 2)
                {
                    changed = parameters.q() <= index || parameters.O(index).mo() != 2 || parameters.O(index).mU() != previous.mU();
                }
            }

            return changed;
        }

        /// <summary>
        /// The base f runs when nothing is cached yet or the layout changed. The parameters, mode
        /// and option are then always stored, in that order, so the next call compares against
        /// these parameters.
        /// </summary>
        internal void a(TOV parameters, int mode, bool option)
        {
            bool reset = cachedResult == null || boundParameters == null || ParameterLayoutChanged(parameters);
            if (reset)
            {
                base.f();
            }

            boundParameters = parameters;
            R(mode);
            P(option);
        }

        /// <summary>
        /// Clears all three caches, after which the next a call resets the base state and vb
        /// returns null.
        /// </summary>
        protected internal override void vX()
        {
            cachedResult = null;
            boundParameters = null;
            updateCounts = null;
        }

        /// <summary>
        /// Builds a kind-7 result over the current parameters that reuses the cached prepared
        /// result.
        /// </summary>
        protected internal override YJS FC(YTX e, bool m, bool n)
        {
            YJS result = new YTu((YTX)7, m, n, x(), V(), this, boundParameters, g(), cachedResult, x(false), k(false));
            return result;
        }

        /// <summary>
        /// Returns null when a prepared result is already cached; otherwise it builds a kind-6
        /// result and caches it unless its a() returns true.
        /// </summary>
        protected internal override YJS TS(bool e, bool m)
        {
            bool flag;
            YTu prepared;
            YJS result;
            // True when nothing is cached; the variable is reused below for the result of
            // prepared.a().
            bool hasCached = cachedResult == null;
            if (!hasCached)
            {
                result = null;
            }
            else
            {
                // The flag passed to k is set only when e is true and V().pG() agrees.
                flag = e && V().pG();
                prepared = new YTu((YTX)6, false, m, x(), V(), this, boundParameters, g(), null, x(f()), k(flag));
                hasCached = prepared.a();
                if (!hasCached)
                {
                    cachedResult = prepared;
                }

                result = prepared;
            }

            return result;
        }

        /// <summary>
        /// Turns each count to text through V().P and parses it with OzH.d using V()'s pX and pT
        /// settings; a null array leaves the previous counts in place.
        /// </summary>
        protected internal override void DK(long[] counts)
        {
            if (counts == null)
            {
                return;
            }

            updateCounts = new int[counts.Length];
            for (int index = 0; index < counts.Length; index++)
            {
                string text = V().P(System.Convert.ToString(counts[index]), false);
                updateCounts[index] = OzH.d(text, V().pX(), V().pT());
            }
        }

        /// <summary>
        /// Null until DK receives counts, and again after vX.
        /// </summary>
        protected internal override int[] vb()
        {
            int[] result = updateCounts;
            return result;
        }

        /// <summary>
        /// Whether the statement was created as persistent; TS passes it to x when preparing. The
        /// base.f() call in a is a different method.
        /// </summary>
        public bool f()
        {
            bool result = persistent;
            return result;
        }

        /// <summary>
        /// The argument is ignored and the base always receives true.
        /// </summary>
        protected internal override void HZ(bool e)
        {
            base.HZ(true);
        }
    }
}
