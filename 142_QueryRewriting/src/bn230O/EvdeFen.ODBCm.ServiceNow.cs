/*
 * Implements a set of SQL-style scalar functions over string arguments: date-part extraction,
 * building dates from integer parts, month-end, Unix-time conversion, numeric helpers, suffix
 * testing, formatting and expression evaluation. Each function class pairs lW, which returns an
 * rsb:info block describing the function's title, inputs and output, with an override of or that
 * checks the argument count and content and returns its result as a string. Every validation
 * failure goes through CPU, whose static O helpers hand a message and its arguments to Pi together
 * with CPU's single shared instance. That instance holds an English-to-Japanese message table, so
 * the English texts used here double as lookup keys. Lookup tables and formatter helpers are
 * static, built once and shared by every instance of their class.
 */
using System;
namespace bn230O {
/// <summary>
/// DATENAME: turns a datepart name or abbreviation plus a date-time string into text. Month and
/// weekday come out as names; the other parts come out as numbers.
/// </summary>
internal class CPl : CYD , CYi {
        
        /// <summary>
        /// Maps every accepted datepart spelling, in lower case, to a small integer case code,
        /// which the switch in or then dispatches on.
        /// </summary>
        private static hCo datePartCodes;
        
        /// <summary>
        /// Fills the table once per type, before first use. The keys must stay lower case, because
        /// or lowercases the caller's text before looking it up.
        /// </summary>
        static CPl() {
            datePartCodes = new hCo();
        // Aliases share a code, so "year", "yy" and "yyyy" all reach case 0; adding a spelling
        // means adding one more entry with an existing code.
        datePartCodes.X("year", ((object)(0)));
        datePartCodes.X("yy", ((object)(0)));
        datePartCodes.X("yyyy", ((object)(0)));
        datePartCodes.X("quarter", ((object)(1)));
        datePartCodes.X("qq", ((object)(1)));
        datePartCodes.X("q", ((object)(1)));
        datePartCodes.X("month", ((object)(2)));
        datePartCodes.X("mm", ((object)(2)));
        datePartCodes.X("m", ((object)(2)));
        datePartCodes.X("dayofyear", ((object)(3)));
        datePartCodes.X("dy", ((object)(3)));
        datePartCodes.X("y", ((object)(3)));
        datePartCodes.X("day", ((object)(4)));
        datePartCodes.X("dd", ((object)(4)));
        datePartCodes.X("d", ((object)(4)));
        datePartCodes.X("week", ((object)(5)));
        datePartCodes.X("wk", ((object)(5)));
        datePartCodes.X("ww", ((object)(5)));
        datePartCodes.X("weekday", ((object)(6)));
        datePartCodes.X("dw", ((object)(6)));
        datePartCodes.X("hour", ((object)(7)));
        datePartCodes.X("hh", ((object)(7)));
        datePartCodes.X("minute", ((object)(8)));
        datePartCodes.X("mi", ((object)(8)));
        datePartCodes.X("n", ((object)(8)));
        datePartCodes.X("second", ((object)(9)));
        datePartCodes.X("ss", ((object)(9)));
        datePartCodes.X("s", ((object)(9)));
        datePartCodes.X("millisecond", ((object)(10)));
        datePartCodes.X("ms", ((object)(10)));
        datePartCodes.X("microsecond", ((object)(11)));
        datePartCodes.X("mcs", ((object)(11)));
        datePartCodes.X("nanosecond", ((object)(12)));
        datePartCodes.X("ns", ((object)(12)));
        // Codes 0 to 13 are registered here, while the switch in or also handles each of them; a
        // spelling missing from this table falls through to the default error.
        datePartCodes.X("tzoffset", ((object)(13)));
        datePartCodes.X("tz", ((object)(13)));
        }
        
        /// <summary>
        /// Returns the static metadata text that describes DATENAME's signature, its inputs and its
        /// output.
        /// </summary>
        public string lW() {
            string info =
                "<rsb:info title=\'DATENAME(dat" +
                "epart , date)\' desc=\'Returns the c" +
                "haracter string that represents the specifi" +
                "ed date part of the specified date.\'><ns " +
                "prefix=SqlDate         name=http://www.for" +
                "matters.example/formatters/string /><input name=" +
                "\'datepart\' desc=\'The part of the date to return." +
                " The valid values and abbreviations are ye" +
                "ar (yy, yyyy), quarter (qq, q), month (mm, m)" +
                ", dayofyear (dy, y), day (dd, d), week (wk, ww)" +
                ", weekday (dw), hour (hh), minute (mi, n), second" +
                " (ss, s), millisecond (ms), microsecond (mcs), na" +
                "nosecond (ns), and TZoffset (tz).\' req=\'true\'/><in" +
                "put name=\'date\' desc=\'The datetime expression.\' req=" +
                "\'true\'/><output desc=\'The string that represents the" +
                " specified date part of the specified date.\' /></" +
                "rsb:info>";
            return info;
        }
        
        /// <summary>
        /// Takes exactly two arguments, the datepart and the date text. The date is parsed before
        /// the datepart is looked up, so a bad date is reported even when the datepart is also bad.
        /// </summary>
        public override string or(string[] args) {
            // Extra or missing arguments are rejected up front with an error named via
            // lk.HZ(this), before any parsing.
            if ((args.Length != 2)) {
                throw CPU.O(lk.HZ(this), "Two parameters are required.");
            }
            // A null or empty datepart is rejected here, which also keeps ToLower below from
            // running on null.
            if (((args[0] == null) 
                        || (args[0].Length <= 0))) {
                throw CPU.O(lk.HZ(this), "The date part cannot be null.");
            }
            string dateText = args[1];
            Yk date;
            // Any exception from Yk.O is replaced by a single "Invalid date-time string." error,
            // so the caller never sees the underlying exception.
            try {
                date = Yk.O(dateText);
            }
            catch (System.Exception) {
                throw CPU.O(lk.HZ(this), "Invalid date-time string.");
            }
            // -1 stands for "not found" and never matches a case label, so unknown spellings reach
            // the default branch.
            int part = -1;
            // Lowercasing makes the lookup case-insensitive: "YY", "Yy" and "yy" all map to code
            // 0.
            if (datePartCodes.ContainsKey(args[0].ToLower())) {
                part = ((int)(datePartCodes.E(args[0].ToLower())));
            }
            string result;
            switch (part) {
                case 0:
                    result = ("" + date.k());
                    break;
                case 1:
                    // Quarter is derived with integer division: if date.m() gives 5, (5 - 1) / 3 +
                    // 1 = 2; values 1 to 3 give 1 and 10 to 12 give 4.
                    result = ("" + ((date.m() - 1) / 3 + 1));
                    break;
                case 2:
                    // DATENAME renders month and weekday through cl with the full-name patterns
                    // "MMMM" and "dddd", whereas DATEPART below returns them as numbers.
                    result = date.cl("MMMM");
                    break;
                case 3:
                    result = ("" + date.gg());
                    break;
                case 4:
                    result = ("" + date.i());
                    break;
                case 5:
                    // A fresh GregorianCalendar with the FirstDay rule and Sunday as first day:
                    // the week containing January 1 is week 1, and each following Sunday starts
                    // the next week number.
                    result = ("" + new System.Globalization.GregorianCalendar().GetWeekOfYear(date.gb(), System.Globalization.CalendarWeekRule.FirstDay, System.DayOfWeek.Sunday));
                    break;
                case 6:
                    result = date.cl("dddd");
                    break;
                case 7:
                    result = ("" + date.gX());
                    break;
                case 8:
                    result = ("" + date.gD());
                    break;
                case 9:
                    result = ("" + date.gu());
                    break;
                case 10:
                    result = ("" + date.gy());
                    break;
                case 11:
                    result = date.cl("");
                    break;
                case 12:
                    result = date.cl("");
                    break;
                case 13:
                    // The tz and tzoffset spellings are accepted by the table but always end in
                    // this error.
                    throw CPU.O(lk.HZ(this), "TZoffset is not yet supported.");
                default:
                    // Only this branch wraps the message in PV through the single-argument CPU.O
                    // overload instead of the function-named form used by the other checks.
                    throw new PV(CPU.O("Invalid date-part string."));
            }
            return result;
        }
        
        public CPl() {
        }
    }
    
    /// <summary>
    /// DATEPART: like DATENAME but returns the month and weekday as numbers, adds ISO week
    /// spellings, and accepts an optional third datefirst argument that sets which day starts the
    /// week.
    /// </summary>
    internal class CPk : CYD , CYi {
        
        /// <summary>
        /// Same spelling-to-code table as DATENAME's, with three extra entries that map the ISO
        /// week spellings to code 14.
        /// </summary>
        private static hCo datePartCodes;
        
        static CPk() {
            datePartCodes = new hCo();
        datePartCodes.X("year", ((object)(0)));
        datePartCodes.X("yy", ((object)(0)));
        datePartCodes.X("yyyy", ((object)(0)));
        datePartCodes.X("quarter", ((object)(1)));
        datePartCodes.X("qq", ((object)(1)));
        datePartCodes.X("q", ((object)(1)));
        datePartCodes.X("month", ((object)(2)));
        datePartCodes.X("mm", ((object)(2)));
        datePartCodes.X("m", ((object)(2)));
        datePartCodes.X("dayofyear", ((object)(3)));
        datePartCodes.X("dy", ((object)(3)));
        datePartCodes.X("y", ((object)(3)));
        datePartCodes.X("day", ((object)(4)));
        datePartCodes.X("dd", ((object)(4)));
        datePartCodes.X("d", ((object)(4)));
        datePartCodes.X("week", ((object)(5)));
        datePartCodes.X("wk", ((object)(5)));
        datePartCodes.X("ww", ((object)(5)));
        datePartCodes.X("weekday", ((object)(6)));
        datePartCodes.X("dw", ((object)(6)));
        datePartCodes.X("hour", ((object)(7)));
        datePartCodes.X("hh", ((object)(7)));
        datePartCodes.X("minute", ((object)(8)));
        datePartCodes.X("mi", ((object)(8)));
        datePartCodes.X("n", ((object)(8)));
        datePartCodes.X("second", ((object)(9)));
        datePartCodes.X("ss", ((object)(9)));
        datePartCodes.X("s", ((object)(9)));
        datePartCodes.X("millisecond", ((object)(10)));
        datePartCodes.X("ms", ((object)(10)));
        datePartCodes.X("microsecond", ((object)(11)));
        datePartCodes.X("mcs", ((object)(11)));
        datePartCodes.X("nanosecond", ((object)(12)));
        datePartCodes.X("ns", ((object)(12)));
        datePartCodes.X("tzoffset", ((object)(13)));
        datePartCodes.X("tz", ((object)(13)));
        // Code 14 exists only in this table; DATENAME's table has no entry for it.
        datePartCodes.X("iso_week", ((object)(14)));
        datePartCodes.X("isowk", ((object)(14)));
        datePartCodes.X("isoww", ((object)(14)));
        }
        
        /// <summary>
        /// Returns the metadata text for DATEPART, which lists the optional datefirst input.
        /// </summary>
        public string lW() {
            string info =
                "<rsb:info title=\'DATEPART(dat" +
                "epart, date [,datefirst])\' desc=\'Returns a" +
                " character string that represents the spec" +
                "ified date part of the specified date.\'><" +
                "ns prefix=SqlDate         name=http://www." +
                "formatters.example/formatters/string /><input na" +
                "me=\'datepart\' desc=\'The part of the date to retur" +
                "n. The valid values and abbreviations are year (" +
                "yy, yyyy), quarter (qq, q), month (mm, m), dayof" +
                "year (dy, y), day (dd, d), week (wk, ww), weekday" +
                " (dw), hour (hh), minute (mi, n), second (ss, s), " +
                "millisecond (ms), microsecond (mcs), nanosecond (" +
                "ns), TZoffset (tz), and ISO_WEEK (isowk,isoww).\' r" +
                "eq=true/><input name=\'date\' desc=\'The datetime st" +
                "ring.\' req=true/><input name=\'datefirst\' desc=\'The opt" +
                "ional datetime string.\' /><output desc=\'The string" +
                " that represents the specified date part of " +
                "the specified date.\'/></rsb:info>";
            return info;
        }
        
        /// <summary>
        /// Accepts two or three arguments. Checks run in this order: count, datepart, date, then
        /// datefirst; the datepart is looked up only after all of these pass.
        /// </summary>
        public override string or(string[] args) {
            // The count is checked from both sides, so a fourth argument fails with the "at most
            // three" message.
            if ((args.Length < 2)) {
                throw CPU.O(lk.HZ(this), "You must set at least two parameters.");
            }
            if ((args.Length > 3)) {
                throw CPU.O(lk.HZ(this), "You can set at most three parameters.");
            }
            if (((args[0] == null) 
                        || (args[0].Length <= 0))) {
                throw CPU.O(lk.HZ(this), "The date part cannot be null.");
            }
            // An absent or empty datefirst leaves dateFirstText empty, which keeps the default of
            // 7 below.
            string dateText = args[1];
            string dateFirstText = "";
            // Lowercased once and reused, so the lookup is case-insensitive just as in DATENAME.
            string datePart = args[0].ToLower();
            // The third argument is optional; when given it may still be null, which the guard
            // below treats the same as empty.
            if ((args.Length > 2)) {
                dateFirstText = args[2];
            }
            // Parse failures of any kind collapse into one "Invalid date-time string." error.
            Yk date;
            try {
                date = Yk.O(dateText);
            }
            catch (System.Exception) {
                throw CPU.O(lk.HZ(this), "Invalid date-time string.");
            }
            // 7 is the default when no datefirst is supplied, and it must pass the same 1-to-7
            // range check as an explicit value.
            int dateFirst = 7;
            bool isValidDateFirst = false;
            // int.Parse failures such as "abc" or overflow are caught and treated like an
            // out-of-range value, so both produce the same datefirst error.
            try {
                if (((dateFirstText != null) 
                            && (dateFirstText.Length > 0))) {
                    dateFirst = int.Parse(dateFirstText);
                }
                if (((dateFirst >= 1) 
                            && (dateFirst <= 7))) {
                    isValidDateFirst = true;
                }
            }
            catch (System.Exception) {
                isValidDateFirst = false;
            }
            // Raised for values outside 1 to 7 and for unparsable text alike; "0" and "8" both end
            // here.
            if (!isValidDateFirst) {
                throw CPU.O(lk.HZ(this), "The datefirst parameter must be an integer from 1 to 7.");
            }
            // Shifts the range by one so that 7 becomes 1 and 1 to 6 become 2 to 7. With the
            // default 7 this gives 1, and dateFirst - 1 below is then 0, the DayOfWeek value for
            // Sunday.
            dateFirst = ((dateFirst % 7) 
                        + 1);
            // -1 means not found and reaches the default branch, as in DATENAME.
            int part = -1;
            if (datePartCodes.ContainsKey(datePart)) {
                part = ((int)(datePartCodes.E(datePart)));
            }
            string result;
            switch (part) {
                case 0:
                    result = ("" + date.k());
                    break;
                case 1:
                    result = ("" + ((date.m() - 1) / 3 + 1));
                    break;
                case 2:
                    // Unlike DATENAME, the month is returned as the number from date.m() rather
                    // than a formatted name.
                    result = ("" + date.m());
                    break;
                case 3:
                    result = ("" + date.gg());
                    break;
                case 4:
                    result = ("" + date.i());
                    break;
                case 5:
                    // Uses the current culture's calendar with the FirstDay rule, starting weeks
                    // on (DayOfWeek)(dateFirst - 1). A datefirst of 1 gives internal value 2 and
                    // therefore DayOfWeek value 1, Monday.
                    result = ("" + System.Globalization.CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(date.gb(), System.Globalization.CalendarWeekRule.FirstDay, (System.DayOfWeek)(dateFirst - 1)));
                    break;
                case 6:
                    // Rebases J() + 1 so that the configured first day counts as 1. Both branches
                    // keep the result between 1 and 7 as long as J() + 1 lies between 1 and 7.
                    int weekday = ((date.J() + 1));
                    // Example with the default datefirst of 7, which gives internal 1: if J() + 1
                    // is 3, the result is 3 - 1 + 1 = 3.
                    if ((weekday >= dateFirst)) {
                        result = ("" + (weekday - dateFirst + 1));
                    }
                    else {
                        // Wraps around when the value falls before the first day. With datefirst 1
                        // (internal 2) and J() + 1 equal to 1, the result is 1 - 2 + 8 = 7.
                        result = ("" + (weekday - dateFirst + 8));
                    }
                    break;
                case 7:
                    result = ("" + date.gX());
                    break;
                case 8:
                    result = ("" + date.gD());
                    break;
                case 9:
                    result = ("" + date.gu());
                    break;
                case 10:
                    result = ("" + date.gy());
                    break;
                case 11:
                    result = date.cl("");
                    break;
                case 12:
                    result = date.cl("");
                    break;
                case 13:
                    throw CPU.O(lk.HZ(this), "TZoffset is not yet supported.");
                case 14:
                    // Computed with the same calendar, FirstDay rule and datefirst-derived start
                    // day as case 5, so iso_week and week give the same number for the same
                    // inputs.
                    result = ("" + System.Globalization.CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(date.gb(), System.Globalization.CalendarWeekRule.FirstDay, (System.DayOfWeek)(dateFirst - 1)));
                    break;
                default:
                    throw new PV(CPU.O("Invalid date-part string."));
            }
            return result;
        }
        
        public CPk() {
        }
    }
    
    /// <summary>
    /// DATETIME2FROMPARTS: builds a "yyyy-MM-dd HH:mm:ss" string from six integer parts, then
    /// appends a fractional-seconds suffix whose length is set by the precision argument.
    /// </summary>
    internal class CPj : CYD , CYi {
        
        public string lW() {
            string info =
                "<rsb:info title=\'DATETIME2" +
                "FROMPARTS(integer_year, integer_month, integ" +
                "er_day, integer_hour, integer_minute, integ" +
                "er_seconds, integer_fractions, integer_pre" +
                "cision)\' desc=\'Returns the datetime value for" +
                " the specified year, month, and day.\'><ns" +
                " prefix=SqlDate         name=http://www." +
                "formatters.example/formatters/string /><input name=" +
                "\'year\' desc=\'The integer expression specifying the" +
                " year.\' req=true/><input name=\'month\' desc=\'The integ" +
                "er expression specifying the month.\' req=true/><inp" +
                "ut name=\'day\' desc=\'The integer expression specifying" +
                " the day.\' req=true/><input name=\'hour\' desc=\'The integ" +
                "er expression specifying the hour.\' req=true/><inpu" +
                "t name=\'minute\' desc=\'The integer expression specif" +
                "ying the minute.\' req=true/><input name=\'seconds\' desc" +
                "=\'The integer expression specifying the seconds.\' r" +
                "eq=true/><input name=\'fractions\' desc=\'The integer ex" +
                "pression specifying the fractions of the secon" +
                "d.\' req=true/><input name=\'precision\' desc=\'The integer" +
                " expression specifying the precision of the fraction" +
                ".\' req=true/><output desc=\'The datetime value for the specified" +
                " date and time and with the specified precision.\' xs:" +
                "type=\'datetime\'/></rsb:info>";
            return info;
        }
        
        /// <summary>
        /// Requires exactly eight arguments. Each is parsed with int.Parse and gets its own error
        /// message, so the first unparsable part decides which error the caller sees.
        /// </summary>
        public override string or(string[] args) {
            // The count is checked before any parsing, so seven or nine arguments fail here even
            // if all of them are numeric.
            if ((args.Length != 8)) {
                throw CPU.O(lk.HZ(this), "Eight parameters are required.");
            }
            // The parts are parsed in order from year to precision; a failure in one part stops
            // the method before the later parts are read.
            int year;
            try {
                year = int.Parse(args[0]);
            }
            catch (System.Exception) {
                throw CPU.O(lk.HZ(this), "Year is not a valid value.");
            }
            int month;
            try {
                month = int.Parse(args[1]);
            }
            catch (System.Exception) {
                throw CPU.O(lk.HZ(this), "Month is not a valid value.");
            }
            int day;
            try {
                day = int.Parse(args[2]);
            }
            catch (System.Exception) {
                throw CPU.O(lk.HZ(this), "Day is not a valid value.");
            }
            int hour;
            try {
                hour = int.Parse(args[3]);
            }
            catch (System.Exception) {
                throw CPU.O(lk.HZ(this), "Hour is not a valid value.");
            }
            int minute;
            try {
                minute = int.Parse(args[4]);
            }
            catch (System.Exception) {
                throw CPU.O(lk.HZ(this), "Minutes is not a valid value.");
            }
            int second;
            try {
                second = int.Parse(args[5]);
            }
            catch (System.Exception) {
                throw CPU.O(lk.HZ(this), "Seconds is not a valid value.");
            }
            int fraction;
            try {
                fraction = int.Parse(args[6]);
            }
            catch (System.Exception) {
                throw CPU.O(lk.HZ(this), "Fraction is not valid.");
            }
            int precision;
            try {
                precision = int.Parse(args[7]);
            }
            catch (System.Exception) {
                throw CPU.O(lk.HZ(this), "Precision parameter is not valid.");
            }
            // Whether a combination such as month 13 is accepted is decided by the Yk constructor,
            // not by any check here.
            string text = new Yk(year, month, day, hour, minute, second)
                            .cl("yyyy-MM-dd HH:mm:ss");
            // The fraction is turned into its decimal text first, so its digit count decides
            // whether the text gets padded; a minus sign counts toward that length.
            string fractionText = ("" + fraction);
            // Pads on the right, so the digits are leading fractional digits: fraction 5 with
            // precision 3 gives "500", i.e. ".500", not ".005".
            if ((precision > fractionText.Length)) {
                int padding = ((precision 
                            - fractionText.Length));
                while ((padding > 0)) {
                    fractionText = (fractionText + "0");
                    padding = (padding - 1);
                }
            }
            else {
                // A zero or negative precision drops the fraction entirely, so no dot is appended
                // and the seconds end the string.
                if ((precision <= 0)) {
                    fractionText = "";
                }
                else {
                    // Reached when 0 < precision <= length, for example fraction 12345 with
                    // precision 3; an equal length also lands here rather than in the padding
                    // loop.
                    fractionText = hhh.R(fractionText, 0, precision);
                }
            }
            // The dot is added only for a non-empty fraction text, so output never ends with a
            // bare ".".
            if ((fractionText.Length > 0)) {
                text = (text + ("." + fractionText));
            }
            string result = text;
            return result;
        }
        
        public CPj() {
        }
    }
    
    /// <summary>
    /// DATETIMEFROMPARTS: builds a date-time string with millisecond digits from seven integer
    /// parts.
    /// </summary>
    internal class CPX : CYD , CYi {
        
        public string lW() {
            string info =
                "<rsb:info title=\'DATETIM" +
                "EFROMPARTS(integer_year, integer_month, integ" +
                "er_day, integer_hour, integer_minute, integ" +
                "er_seconds, integer_milliseconds)\' desc=\'R" +
                "eturns the datetime value for the specified ye" +
                "ar, month, and day.\'><ns prefix=SqlDate         n" +
                "ame=http://www.formatters.example/formatters/stri" +
                "ng /><input name=\'year\' desc=\'The integer expre" +
                "ssion specifying the year.\' req=true/><input " +
                "name=\'month\' desc=\'The integer expression specify" +
                "ing the month.\' req=true/><input name=\'day\' desc=\'" +
                "The integer expression specifying the day.\' req=tru" +
                "e/><input name=\'hour\' desc=\'The integer expression" +
                " specifying the hour.\' req=true/><input name=\'minute" +
                "\' desc=\'The integer expression specifying the minute.\'" +
                " req=true/><input name=\'seconds\' desc=\'The integer exp" +
                "ression specifying the seconds.\' req=true/><input name" +
                "=\'milliseconds\' desc=\'The integer expression specifying the m" +
                "illiseconds.\' req=true/><output desc=\'The datetime value for" +
                " the specified date and time.\' xs:type=\'datetime\'/></rsb:info>";
            return info;
        }
        
        /// <summary>
        /// Exactly seven arguments, each parsed with int.Parse and reported separately in order
        /// from year to milliseconds.
        /// </summary>
        public override string or(string[] args) {
            if ((args.Length != 7)) {
                throw CPU.O(lk.HZ(this), "You must set seven parameters.");
            }
            int year;
            try {
                year = int.Parse(args[0]);
            }
            catch (System.Exception) {
                throw CPU.O(lk.HZ(this), "Year is not a valid value.");
            }
            int month;
            try {
                month = int.Parse(args[1]);
            }
            catch (System.Exception) {
                throw CPU.O(lk.HZ(this), "Month is not a valid value.");
            }
            int day;
            try {
                day = int.Parse(args[2]);
            }
            catch (System.Exception) {
                throw CPU.O(lk.HZ(this), "Day is not a valid value.");
            }
            int hour;
            try {
                hour = int.Parse(args[3]);
            }
            catch (System.Exception) {
                throw CPU.O(lk.HZ(this), "Hour is not a valid value.");
            }
            int minute;
            try {
                minute = int.Parse(args[4]);
            }
            catch (System.Exception) {
                throw CPU.O(lk.HZ(this), "Minutes is not a valid value.");
            }
            int second;
            try {
                second = int.Parse(args[5]);
            }
            catch (System.Exception) {
                throw CPU.O(lk.HZ(this), "Seconds is not a valid value.");
            }
            int millisecond;
            try {
                millisecond = int.Parse(args[6]);
            }
            catch (System.Exception) {
                throw CPU.O(lk.HZ(this), "Milliseconds are not a valid value.");
            }
            // The millisecond value goes into the Yk constructor and the output always carries
            // three fractional digits through the ".fff" pattern.
            string result = new Yk(year, month, day, hour, minute, second, millisecond)
                            .cl("yyyy-MM-dd HH:mm:ss.fff");
            return result;
        }
        
        public CPX() {
        }
    }
    
    /// <summary>
    /// DAY: hands the single argument to a shared formatter helper and returns its output.
    /// </summary>
    internal class CPE : CYD , CYi {
        
        /// <summary>
        /// Static, so every DAY instance shares one helper object.
        /// </summary>
        private static hBQ dayFormatter = new hBQ();
        
        public string lW() {
            string info =
                "<rsb:info title=\'DAY(date)\' desc" +
                "=\'Returns the integer that specifies the day c" +
                "omponent of the specified date.\'><ns prefix" +
                "=SqlDate         name=http://www.formatters.example/fo" +
                "rmatters/string /><input name=\'date\' desc=\'The datetim" +
                "e string that specifies the date.\' req=true/><output d" +
                "esc=\'The integer that specifies the day of t" +
                "he specified date.\' xs:type=\'int\'/></rsb:info>";
            return info;
        }
        
        /// <summary>
        /// Only the count is checked here; validating and interpreting the date text is left to
        /// dayFormatter.BW.
        /// </summary>
        public override string or(string[] args) {
            if ((args.Length != 1)) {
                // Names the function with the literal "DAY" instead of lk.HZ(this) as most other
                // checks do.
                throw CPU.O("DAY", "You must set one parameter.");
            }
            string result = dayFormatter.BW(args[0]);
            return result;
        }
        
        public CPE() {
        }
    }
    
    /// <summary>
    /// DEGREES: parses one numeric argument and returns the text of ClD.s applied to it.
    /// </summary>
    internal class CPf : CYD , CYi {
        
        public string lW() {
            string info =
                "<rsb:info title=\'DEGREES ( nu" +
                "meric_expression )\' desc=\'Returns the an" +
                "gle in degrees for the angle specified in r" +
                "adians.\'><ns prefix=SqlMath        name=http" +
                "://www.formatters.example/formatters/string /><input na" +
                "me=\'numeric_expression\' desc=\'The angle in radia" +
                "ns, an expression of an indeterminate numeric d" +
                "ata type except for the bit data type.\' required" +
                "=\'true\' /><output desc=\'The angle in degrees for the" +
                " angle specified in radians.\' xs:type=\'double\'/></rsb:i" +
                "nfo>";
            return info;
        }
        
        /// <summary>
        /// Accepts exactly one argument.
        /// </summary>
        public override string or(string[] args) {
            if ((args.Length != 1)) {
                throw CPU.O("DEGREES", "You must set one parameter.");
            }
            // A one-element array works as an out slot: ClD.G reports success through its return
            // value and leaves the parsed value in value[0].
            double[] value = new double [1];
            // On a failed parse the function name and raw text are passed to ClD.i for reporting.
            if (!ClD.G(args[0], value)) {
                ClD.i("DEGREES", args[0]);
            }
            // The result is built by concatenating with an empty string, so the number's default
            // ToString decides its text form.
            string result = ("" + ClD.s(value[0]));
            return result;
        }
        
        public CPf() {
        }
    }
    
    /// <summary>
    /// ENDSWITH: tests one string against a suffix through a shared helper and returns "1" or "0"
    /// as text.
    /// </summary>
    internal class CPD : CYD , CYi {
        
        /// <summary>
        /// Static helper shared by all ENDSWITH instances.
        /// </summary>
        private static hnl endsWithFormatter = new hnl();
        
        public string lW() {
            string info =
                "<rsb:info title=\'ENDSWITH(" +
                "character_expression, character_suffix)" +
                "\' desc=\'Returns 1 if character_expression" +
                " ends with character_suffix; otherwise" +
                ", 0.\'><ns prefix=SqlString         name" +
                "=http://www.formatters.example/formatters/strin" +
                "g /><input name=\'character_expression\' desc=\'Th" +
                "e character expression.\' req=\'true\'/><input name" +
                "=\'character_suffix\' desc=\'The character suffix " +
                "to search for.\' req=\'true\'/><output desc=\'Returns 1" +
                " if character_expression ends with ch" +
                "aracter_suffix; otherwise, 0.\' xs:typ" +
                "e=\'int\'/></rsb:info>";
            return info;
        }
        
        /// <summary>
        /// Exactly two arguments: the expression and the suffix.
        /// </summary>
        public override string or(string[] args) {
            if ((args.Length != 2)) {
                throw CPU.O(lk.HZ(this), "Two parameters are required.");
            }
            // The two extra strings are the results handed back for the true and false cases, so
            // the function answers "1" or "0" as text rather than a boolean.
            string result = endsWithFormatter.BW(args[0], args[1], "1", "0");
            return result;
        }
        
        public CPD() {
        }
    }
    
    /// <summary>
    /// EOMONTH: from a start date and an optional month offset, returns a date formatted
    /// "yyyy-MM-dd".
    /// </summary>
    internal class CPi : CYD , CYi {
        
        public string lW() {
            string info =
                "<rsb:info title=\'EOMONTH(sta" +
                "rt_date [, integer_month_to_add ])" +
                "\' desc=\'Returns the last day of the month that contai" +
                "ns the specified date with an optional offset.\'><ns p" +
                "refix=SqlDate         name=http://www.formatters.example/f" +
                "ormatters/string /><input name=\'start_date\' desc=\'The da" +
                "tetime expression specifying the date for which to " +
                "return the last day of the month.\' req=true /><input nam" +
                "e=\'month_to_add\' desc=\'The optional integer expression sp" +
                "ecifying the number of months to add to start_date.\' /><ou" +
                "tput desc=\'The date of the last day of the month.\' xs:ty" +
                "pe=\'date\'/></rsb:info>";
            return info;
        }
        
        /// <summary>
        /// Takes one or two arguments. The start date is checked and parsed before the offset is
        /// parsed, so an invalid date is reported first.
        /// </summary>
        public override string or(string[] args) {
            if ((args.Length < 1)) {
                throw CPU.O(lk.HZ(this), "At least one parameter is required.");
            }
            // The message here says two parameters, but it is raised when more than two are given.
            if ((args.Length > 2)) {
                throw CPU.O(lk.HZ(this), "You must set two parameters.");
            }
            string startText = args[0];
            // Empty means no offset, which leaves monthsToAdd at 0.
            string monthsText = "";
            if ((args.Length > 1)) {
                monthsText = args[1];
            }
            int monthsToAdd = 0;
            Yk startDate;
            // An empty or null start date gets the same message as a parse failure, so callers
            // cannot tell the two apart.
            if (((startText == null) 
                        || (startText.Length <= 0))) {
                throw CPU.O(lk.HZ(this), "The value for start_date is not a valid date.");
            }
            try {
                startDate = Yk.O(startText);
            }
            catch (System.Exception) {
                throw CPU.O(lk.HZ(this), "The value for start_date is not a valid date.");
            }
            // A null or empty offset skips parsing; text such as "x" or a number beyond int range
            // raises the month_to_add error.
            try {
                if (((monthsText != null) 
                            && (monthsText.Length > 0))) {
                    monthsToAdd = int.Parse(monthsText);
                }
            }
            catch (System.Exception) {
                throw CPU.O(lk.HZ(this), "The value for month_to_add must be an integer.");
            }
            // The value passed to m is one more than the requested offset, so an offset of 0
            // passes 1 and an offset of -1 passes 0. The call acts on startDate, which or owns for
            // this call only.
            startDate.m((monthsToAdd + 1));
            // Builds a new value on day 1 from startDate's k() and m() after the shift above,
            // discarding its day and time parts.
            Yk lastDay = new Yk(startDate.k(), startDate.m(), 1);
            lastDay.T(-1);
            // Formatting as "yyyy-MM-dd" drops any time-of-day part from the result.
            string result = lastDay.cl("yyyy-MM-dd");
            return result;
        }
        
        public CPi() {
        }
    }
    
    /// <summary>
    /// EXP: parses one argument as a float and returns e raised to that power as text.
    /// </summary>
    internal class CPr : CYD , CYi {
        
        public string lW() {
            string info =
                "<rsb:info title=\'EXP ( flo" +
                "at_expression )\' desc=\'Returns the expo" +
                "nential value of the specified floa" +
                "t expression. For example, EXP(LOG(20" +
                ")) is 20.\'><ns prefix=SqlMath        na" +
                "me=http://www.formatters.example/formatters/s" +
                "tring /><input name=\'float_expression" +
                "\' desc=\'The float expression.\' req=tru" +
                "e /><output desc=\'The exponent of the " +
                "float expression.\' xs:type=\'float\'\'/></" +
                "rsb:info>";
            return info;
        }
        
        /// <summary>
        /// Exactly one argument is accepted.
        /// </summary>
        public override string or(string[] args) {
            if ((args.Length != 1)) {
                throw CPU.O("EXP", "You must set one parameter.");
            }
            // Out slot for ClD.m, which parses into value[0] and returns whether it succeeded; a
            // failure is passed to ClD.E with the function name and raw text.
            float[] value = new float [1];
            if (!ClD.m(args[0], value)) {
                ClD.E("EXP", args[0]);
            }
            // The float is widened to double for Math.Pow with Math.E as the base, so the input
            // keeps only float precision: "0.1" is raised as roughly 0.100000001. An input of 1
            // yields about 2.718281828.
            string result = ("" + System.Math.Pow(System.Math.E, value[0]));
            return result;
        }
        
        public CPr() {
        }
    }
    
    /// <summary>
    /// EXPR: compiles the first argument as an expression, caches the compiled form, and evaluates
    /// it with the remaining arguments as values.
    /// </summary>
    internal class CPV : CYD , CYi {
        
        /// <summary>
        /// Cache of compiled expressions keyed by their exact source text. It is an instance field,
        /// so each EXPR object keeps its own cache and it grows with every distinct text.
        /// </summary>
        private CEX<string, Yr> compiledExpressions = new CEX<string, Yr>();
        
        public string lW() {
            string info =
                "<rsb:info title=\'EXP" +
                "R ( expression )\' des" +
                "c=\'Evaluates the expre" +
                "ssion.\'><ns prefix=Sql" +
                "Math        name=http:/" +
                "/www.formatters.example/format" +
                "ters/string /><input na" +
                "me=\'expression\' desc=\'Th" +
                "e expression. Operator" +
                "s allowed are +, -, *, " +
                "/, ==, !=, >, <, >=" +
                ", and <=.\' required=" +
                "\'true\' /><output desc=\'The" +
                " value of the expressio" +
                "n.\' xs:type=\'string\'/></rsb:i" +
                "nfo>";
            return info;
        }
        
        /// <summary>
        /// At least one argument; the first is the expression text and any others are the values
        /// passed to the evaluation.
        /// </summary>
        public override string or(string[] args) {
            if ((args.Length < 1)) {
                throw CPU.O("EXPR", "You must set one parameter.");
            }
            string text = args[0];
            Yr expression = null;
            // A cache hit skips compilation; the key is the raw text, so "1+1" and "1 + 1" are
            // cached as separate entries.
            if (this.compiledExpressions.ContainsKey(text)) {
                expression = this.compiledExpressions.O(text);
            }
            else {
                // Compile failures of any kind are turned into a YP error for EXPR; since the
                // entry is added only after Yr.E returns, a failed text is retried on every call.
                try {
                    expression = Yr.E(text);
                    // Stored only after a successful compile, so the cache never holds a null
                    // entry.
                    this.compiledExpressions.aK(text, expression);
                }
                catch (System.Exception ex) {
                    throw new YP("EXPR", lk.HD(ex));
                }
            }
            // Sized args.Length - 1, which is 0 when only the expression is given, so evaluation
            // then receives an empty array.
            string[] values = new string [(args.Length - 1)];
            hCl.y(args, 1, values, 0, (args.Length - 1));
            string result;
            // Only Yt exceptions are wrapped as EXPR errors; any other exception from evaluation
            // propagates unchanged.
            try {
                result = expression.C(values);
            }
            catch (Yt ex) {
                throw new YP("EXPR", lk.HD(ex));
            }
            return result;
        }
        
        public CPV() {
        }
    }
    
    /// <summary>
    /// FLOOR: parses one numeric argument as a double and returns its floor, converted by ClD.E, as
    /// text.
    /// </summary>
    internal class CPa : CYD , CYi {
        
        public string lW() {
            string info =
                "<rsb:info title=\'FLOO" +
                "R ( numeric_expressio" +
                "n )\' desc=\'Returns t" +
                "he largest integer le" +
                "ss than or equal to t" +
                "he numeric expression" +
                ".\'><ns prefix=SqlMath " +
                "       name=http://www." +
                "formatters.example/formatters/" +
                "string /><input name=" +
                "\'numeric_expression\' de" +
                "sc=\'The expression of " +
                "an indeterminate numer" +
                "ic data type except f" +
                "or the bit data type.\'" +
                " required=\'true\' /><output " +
                "desc=\'The largest intege" +
                "r less than or equal to" +
                " the specified number.\' " +
                "xs:type=\'int\'/></rsb:info>";
            return info;
        }
        
        /// <summary>
        /// Exactly one argument; parsing goes through ClD.G with a one-element out array, as in
        /// DEGREES.
        /// </summary>
        public override string or(string[] args) {
            if ((args.Length != 1)) {
                throw CPU.O("FLOOR", "You must set one parameter.");
            }
            double[] value = new double [1];
            if (!ClD.G(args[0], value)) {
                ClD.i("FLOOR", args[0]);
            }
            // Math.Floor rounds toward negative infinity, so -2.5 becomes -3 and 2.5 becomes 2
            // before ClD.E is applied.
            string result = ("" + ClD.E(System.Math.Floor(value[0])));
            return result;
        }
        
        public CPa() {
        }
    }
    
    /// <summary>
    /// FORMAT: formats a value with a pattern, treating it first as a date, then as a decimal
    /// number, and otherwise returning it unchanged.
    /// </summary>
    internal class CPo : CYD , CYi {
        
        public string lW() {
            string info = "<rsb:info title=\'FORMAT(value, format)" +
                "\' desc=\'Returns the value formatted with th" +
                "e specified format.\'><ns prefix=SqlString         " +
                "name=http://www.formatters.example/formatters/string /" +
                "><input name=\'value\' desc=\'The string to format." +
                "\' req=\'true\' /><input name=\'format\' desc=\'The string" +
                " specifying the syntax of the date format.\' re" +
                "q=\'true\'/><output desc=\'The formatted string.\'/></rsb" +
                ":info>";
            return info;
        }
        
        /// <summary>
        /// Exactly two arguments, and a null argument array is rejected here instead of failing on
        /// args.Length.
        /// </summary>
        public override string or(string[] args) {
            if (((args == null) 
                        || !(args.Length == 2))) {
                throw CPU.O(lk.HZ(this), "Two parameters are required.");
            }
            string value = args[0];
            string format = args[1];
            string result;
            // The date path is tried first, so any value that Yk.O parses is formatted through cl
            // even if it also reads as a number.
            try {
                Yk date = Yk.O(value);
                result = date.cl(format);
            }
            catch (System.Exception) {
                decimal number;
                // NumberStyles.Any with the invariant culture accepts signs, thousands separators,
                // currency symbols and a "." decimal point, regardless of the current culture.
                if (decimal.TryParse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out number)) {
                    // The pattern goes to decimal.ToString, which formats with the current
                    // culture; an invalid pattern throws a FormatException that escapes this catch
                    // block.
                    result = number.ToString(format);
                }
                else {
                    // Text that is neither a date nor a number comes back unchanged, with no
                    // error.
                    result = value;
                }
            }
            return result;
        }
        
        public CPo() {
        }
    }

    /// <summary>
    /// Holds the English-to-Japanese message table and the static helpers the function classes use
    /// to build their errors and messages.
    /// </summary>
    internal class CPU : G {
        
        /// <summary>
        /// The single shared instance, created by the static constructor and passed to Pi by both O
        /// overloads.
        /// </summary>
        public static CPU a;
        
        static CPU() {
            a = new CPU();
        }

        /// <summary>
        /// Keyed by the exact English message, so a message text used elsewhere in the file only
        /// finds its translation if the spelling matches a key here character for character.
        /// </summary>
        private CEX<string, string> translations = null;
        protected internal CPU() {
        translations = new CEX<string, string>();
        // Each entry pairs an English message with its Japanese text; {0} placeholders appear in
        // both sides so arguments fill the same slot after translation.
        translations.aK("You must set one parameter.", "1つのパラメータを設定する必要があります。");
        translations.aK("You must provide an integer. Provided [{0}].", "整数を設定する必要があります。[{0}]が提供されています。");
        translations.aK("Invalid date part string [{0}].", "datepartの文字列が無効です。[{0}]。");
        translations.aK("At least one parameter is required.", "少なくとも1つのパラメータを設定する必要があります。");
        translations.aK("You must set three parameters.", "3つのパラメータを設定する必要があります。");
        translations.aK("The value is not a valid datetime. Provided [{0}].", "値は有効な日時ではありません。[{0}]が提供されています。");
        translations.aK("Year is not yet supported.", "年はまだサポートされていません。");
        translations.aK("Quarter is not yet supported.", "四半期はまだサポートされていません。");
        translations.aK("Month is not yet supported.", "月はまだサポートされていません。");
        translations.aK("Dayofyear is not yet supported.", "年間積算日はまだサポートされていません。");
        translations.aK("Week is not yet supported.", "週はまだサポートされていません。");
        translations.aK("Weekday is not yet supported.", "曜日はまだサポートされていません。");
        translations.aK("Microsecond is not yet supported.", "マイクロ秒はまだサポートされていません。");
        translations.aK("Nanosecond is not yet supported.", "ナノ秒はまだサポートされていません。");
        translations.aK("Year is not a valid value.", "年の値が無効です。");
        translations.aK("Month is not a valid value.", "月の値が無効です。");
        translations.aK("Day is not a valid value.", "日付の値が無効です。");
        translations.aK("TZoffset is not yet supported.", "TZoffsetはまだサポートされていません。");
        translations.aK("The date part cannot be null.", "datepartの値をnullにすることはできません。");
        translations.aK("Invalid date-time string.", "値は有効な日時文字列ではありません！");
        translations.aK("Invalid date-part string.", "datepartの文字列が無効です！");
        translations.aK("You must set at least two parameters.", "少なくとも2つのパラメータを設定する必要があります。");
        translations.aK("You can set at most three parameters.", "最大で3つのパラメータを設定することができます。");
        translations.aK("The datefirst parameter must be an integer from 1 to 7.", "datefirstパラメータの値は、1～7間の整数値である必要があります。");
        translations.aK("Precision parameter is not valid.", "有効桁数の値が無効です。");
        translations.aK("Fraction is not valid.", "小数部分の値が無効です。");
        translations.aK("Seconds is not a valid value.", "秒の値が無効です。");
        translations.aK("Minutes is not a valid value.", "分の値が無効です。");
        translations.aK("Hour is not a valid value.", "時間の値が無効です。");
        translations.aK("Eight parameters are required.", "8つのパラメータを設定する必要があります。");
        translations.aK("Milliseconds are not a valid value.", "ミリ秒の値が無効です！");
        translations.aK("You must set seven parameters.", "7つのパラメータを設定する必要があります。");
        translations.aK("The value for month_to_add must be an integer.", "month_to_addは整数値である必要があります。");
        translations.aK("tart_date is not a valid date.", "tart_dateは有効な日付ではありません。");
        translations.aK("The value for start_date is not a valid date.", "start_dateは有効な日付ではありません。");
        translations.aK("You must set two parameters.", "最大で2つのパラメータを設定することができます。");
        translations.aK("The count value requires a positive number.", "集計する値に正数を設定する必要があります。");
        translations.aK("Unable to cast [{0}] to a float.", "[{0}]を浮動小数点数にキャストできません。");
        translations.aK("Unable to cast [{0}] to an integer.", "[{0}]を整数にキャストできません。");
        translations.aK("Unable to cast [{0}] to number.", "[{0}]を数値にキャストできません。");
        translations.aK("This argument requires a positive number. Provided: [{0}].", "この引数に正数を設定する必要があります。[{0}]が提供されています。");
        translations.aK("You must provide a positive number for the repeat count.", "繰り返して集計するために正数を設定する必要があります。");
        translations.aK("You must provide a positive number for the characters to count.", "集計する文字の値に正数を設定する必要があります。");
        translations.aK("You must set five parameters.", "5つのパラメータを設定する必要があります。");
        translations.aK("You must provide a positive number for the decimal parameter.", "小数のパラメータの値に正数を設定する必要があります。");
        translations.aK("You must provide a number to convert.", "変換する数値を設定する必要があります。");
        translations.aK("You must specify an integer for the start position.", "開始位置の値に整数を指定する必要があります。");
        translations.aK("You must specify an integer for the length.", "長さの値に整数を指定する必要があります。");
        translations.aK("You must specify a positive number for the length.", "長さの値に正数を指定する必要があります。");
        translations.aK("No parameters are accepted.", "引数はありません。");
        translations.aK("Two parameters are required.", "2つのパラメータを設定する必要があります。");
        }

        /// <summary>
        /// Returns the message unchanged unless language equals Pi.V, in which case the translated
        /// text from the table is used.
        /// </summary>
        public string e(string language, string message) {
            string text = message;
            // Any other language value skips the table entirely and keeps the English text.
            if (language.Equals(Pi.V)) {
                string translated = translations.O(message);
                // The translation is used only when lk.fC returns false for it; otherwise the
                // original English message is kept.
                if ((!lk.fC(translated))) {
                    text = translated;
                }
            }
            string result = text;
            return result;
        }

        /// <summary>
        /// Builds a plain message string through Pi with the shared instance; DATENAME and DATEPART
        /// wrap its result in PV.
        /// </summary>
        public static string O(string message, params object[] args) {
            string result = Pi.A(a, message, args);
            return result;
        }

        /// <summary>
        /// Builds a YP error tagged with a function name; callers throw the returned object
        /// themselves.
        /// </summary>
        public static YP O(string function, string message, params object[] args) {
            YP error = Pi.O(a, function, message, args);
            return error;
        }
    }

    /// <summary>
    /// FROM_UNIXTIME: converts an epoch count to a date-time string, in seconds by default or in
    /// milliseconds when the third argument says so, with an optional output pattern.
    /// </summary>
    internal class CPw : CYD , CYi {
        
        public string lW() {
            string info =
                "<rsb:info title=\'FRO" +
                "M_UNIXTIME(time, for" +
                "mat, issecond)\' des" +
                "c=\'Returns a repres" +
                "entation of the uni" +
                "x_timestamp argumen" +
                "t as a value in \'YYY" +
                "Y-MM-DD HH:MM:SS\' or" +
                " YYYYMMDDHHMMSS form" +
                "at.  The default fo" +
                "rmat value is expres" +
                "sed in the current t" +
                "ime zone\'><ns prefix=" +
                "SqlString         name" +
                "=http://www.formatters.e" +
                "xample/formatters/strin" +
                "g /><input name=\'t" +
                "ime\' desc=\'The time" +
                " stamp value from e" +
                "poch time, millisec" +
                "onds is accepted.\' " +
                "required=\'true\'/><i" +
                "nput name=\'format\' " +
                "desc=\'The format of" +
                " output.\'/><input na" +
                "me=\'issecond\' desc=" +
                "\'Indicate the time s" +
                "tamp value is milli" +
                "seconds to epoch ti" +
                "me.\'/><output desc=" +
                "\'Returns a represen" +
                "tation of the unix" +
                "_timestamp argument" +
                " as a value in \'YYY" +
                "Y-MM-DD HH:MM:SS\' o" +
                "r YYYYMMDDHHMMSS fo" +
                "rmat.\' xsi:type=\'st" +
                "ring\'/></rsb:info>";
            return info;
        }
        
        /// <summary>
        /// The first argument is required; format and the seconds flag are optional and keep their
        /// defaults when absent.
        /// </summary>
        public override string or(string[] args) {
            if ((args.Length < 1)) {
                throw CPU.O("FROM_UNIXTIME", "You must set at l" +
                        "east one parameter.");
            }
            // The timestamp comes from lk.NA with -1 as its second argument.
            long timestamp = lk.NA(args[0], -1L);
            string format = "";
            if ((args.Length > 1)) {
                format = args[1];
            }
            // Defaults to true, so a bare timestamp is read as seconds.
            bool isSeconds = true;
            if ((args.Length > 2)) {
                // lk.NP reads the third argument with true as its second argument.
                isSeconds = lk.NP(args[2], true);
            }
            // Seconds are scaled to milliseconds: 1700000000 becomes 1700000000000 before
            // conversion.
            if (isSeconds) {
                timestamp = (timestamp * 1000L);
            }
            // C builds the result from the epoch, so the same count always yields the same
            // instant.
            Yk date = this.C(timestamp);
            string result;
            // An empty or null pattern, as judged by lk.fC, falls back to "yyyy-MM-dd HH:mm:ss".
            if (lk.fC(format)) {
                result = date.cl("yyyy-MM-dd HH:mm:ss");
            }
            else {
                result = date.cl(format);
            }
            return result;
        }

        /// <summary>
        /// Converts milliseconds since the Unix epoch into a Yk; for example 86400000 yields the
        /// moment one day after the epoch.
        /// </summary>
        public Yk C(long milliseconds) {
            try {
                // The epoch is built with DateTimeKind.Utc, so the count is interpreted as UTC.
                System.DateTime epoch = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
                return new Yk(epoch.AddMilliseconds(((double)(milliseconds))));
            }
            catch (System.Exception ex) {
                throw new PV(ex);
            }
        }
        
        public CPw() {
        }
    }
    

}
