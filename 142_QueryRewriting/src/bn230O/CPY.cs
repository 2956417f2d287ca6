/*
 * Implements DATEDIFF: @or parses the start and end dates, maps the datepart name through the
 * static DateParts table to a code from 0 to 12, and returns the difference that the end date's T
 * method computes against the start date. Only day, hour, minute, second and millisecond give a
 * result. Every other known code throws, and so does any unknown name. The codes in the table and
 * the cases of the switch must stay in step.
 */
namespace bn230O
{
    using System;
    using System.Data;
    
    internal class CPY : CYD, CYi
    {
        public string lW() {
            return "<rsb:info title='DATEDIFF ( datepart , startdate , enddate )' desc='Returns the difference (a signed integer) of the specified time interval between the specified start date and end date.'><ns prefix=SqlDate         name=http://www.formatters.example/string /><input name='datepart' desc='The part of the date that is the time interval of the difference between the start date and end date. The valid values and abbreviations are day (dd, d), hour (hh), minute (mi, n), second (ss, s), and millisecond (ms).' req=true/><input name='startdate' desc='The datetime expression of the start date.' req=true/><input name='enddate' desc='The datetime expression of the end date.' req=true/><output desc='The difference (integer).' xs:type='int'/></rsb:info>";
        }
        
        public override string @or(string[] args)
        {
            if ((args.Length != 3)) {
                throw CPU.O(lk.HZ(this), "You must set three parameters.");
            }
            // Both dates are parsed before the datepart is examined, so a bad date is reported
            // even when the datepart is also invalid.
            Yk startDate;
            try {
                startDate = Yk.O(args[1]);
            }
            catch (System.Exception ) {
                throw CPU.O(lk.HZ(this), "The value is not a valid datetime. Provided [{0}].", args[1]);
            }
            Yk endDate;
            try {
                endDate = Yk.O(args[2]);
            }
            catch (System.Exception ) {
                throw CPU.O(lk.HZ(this), "The value is not a valid datetime. Provided [{0}].", args[2]);
            }
            // Lower-casing makes the lookup case-insensitive, so "HH" matches "hh". A null
            // datepart becomes "" and so falls through to the default error.
            string part = ((args[0] == null) ? "" : args[0].ToLower());
            // -1 marks a name that is not in the table; no case handles it, so it lands in
            // default.
            int partCode = -1;
            if (DateParts.ContainsKey(part)) {
                partCode = ((int) (DateParts.E(part)));
            }
            switch (partCode) {
                case 0:
                    throw CPU.O("datediff", "Year is not yet supported.");
                case 1:
                    throw CPU.O("datediff", "Quarter is not yet supported.");
                case 2:
                    throw CPU.O("datediff", "Month is not yet supported.");
                case 3:
                    throw CPU.O("datediff", "Dayofyear is not yet supported.");
                case 4:
                    // The five supported parts pass 0 to 4 to T in the order day, hour, minute,
                    // second, millisecond. For example, "mi" maps to code 8 and so to
                    // endDate.T(startDate, 2).
                    return string.Concat(endDate.T(startDate, 0));
                case 5:
                    throw CPU.O("datediff", "Week is not yet supported.");
                case 6:
                    throw CPU.O("datediff", "Weekday is not yet supported.");
                case 7:
                    return string.Concat(endDate.T(startDate, 1));
                case 8:
                    return string.Concat(endDate.T(startDate, 2));
                case 9:
                    return string.Concat(endDate.T(startDate, 3));
                case 10:
                    return string.Concat(endDate.T(startDate, 4));
                case 11:
                    throw CPU.O("datediff", "Microsecond is not yet supported.");
                case 12:
                    throw CPU.O("datediff", "Nanosecond is not yet supported.");
                default:
                    throw CPU.O("DataException", "Invalid date part string [{0}].", part);
            }
        }
        
        /// <summary>
        /// Fills DateParts once for the type. Each full name and its abbreviations share one code;
        /// for example, "day", "dd" and "d" all map to 4.
        /// </summary>
        static CPY() {
            DateParts = new hCo();
            DateParts.X("year", 0);
            DateParts.X("yy", 0);
            DateParts.X("yyyy", 0);
            DateParts.X("quarter", 1);
            DateParts.X("qq", 1);
            DateParts.X("q", 1);
            DateParts.X("month", 2);
            DateParts.X("mm", 2);
            DateParts.X("m", 2);
            DateParts.X("dayofyear", 3);
            DateParts.X("dy", 3);
            DateParts.X("y", 3);
            DateParts.X("day", 4);
            DateParts.X("dd", 4);
            DateParts.X("d", 4);
            DateParts.X("week", 5);
            DateParts.X("wk", 5);
            DateParts.X("ww", 5);
            DateParts.X("weekday", 6);
            DateParts.X("dw", 6);
            DateParts.X("hour", 7);
            DateParts.X("hh", 7);
            DateParts.X("minute", 8);
            DateParts.X("mi", 8);
            DateParts.X("n", 8);
            DateParts.X("second", 9);
            DateParts.X("ss", 9);
            DateParts.X("s", 9);
            DateParts.X("millisecond", 10);
            DateParts.X("ms", 10);
            DateParts.X("microsecond", 11);
            DateParts.X("mcs", 11);
            DateParts.X("nanosecond", 12);
            DateParts.X("ns", 12);
        }
        
        /// <summary>
        /// Static and shared by all instances; it is written only in the static constructor.
        /// </summary>
        private static hCo DateParts;
    }
}
