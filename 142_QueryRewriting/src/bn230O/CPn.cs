/*
 * Implements DATEADD: @or parses the amount and the date, maps the datepart name through the
 * static DateParts table to a code, and calls the matching method on the parsed Yk value. It then
 * returns that value through ToString() or formatted with the optional fourth argument. Quarter
 * and week are turned into months and days before the call, while microsecond, nanosecond and
 * unknown names throw. The return values of the calls in the switch are discarded, so the result
 * depends on those calls changing date itself.
 */
namespace bn230O
{
    using System;
    
    internal class CPn : CYD, CYi
    {
        public string lW() {
            return "<rsb:info title='DATEADD (datepart , integer_number , date [, dateformat])' desc='Returns the datetime value that results from adding the specified number (a signed integer) to the specified date part of the date.'><ns prefix=SqlDate         name=http://www.formatters.example/string /><input name='datepart' desc='The part of the date to add the specified number to. The valid values and abbreviations are year (yy, yyyy), quarter (qq, q), month (mm, m), dayofyear (dy, y), day (dd, d), week (wk, ww), weekday (dw), hour (hh), minute (mi, n), second (ss, s), and millisecond (ms).' req=true/><input name='number' desc='The number to be added.' req=true/><input name='date' desc='The expression of the datetime data type.' /><input name='dateformat' desc='The optional output date format.' /><output desc='The new date.' xs:type='date'/></rsb:info>";
        }
        
        public override string @or(string[] args)
        {
            // Three or four arguments are accepted: datepart, amount, date and an optional output
            // format.
            if ((args.Length < 3)) {
                throw CPU.O(lk.HZ(this), "You must set one parameter.");
            }
            if ((args.Length > 4)) {
                throw CPU.O(lk.HZ(this), "You must set one parameter.");
            }
            int amount = 0;
            try {
                // Only whole numbers parse, so "1.5" or an empty amount throws before the date is
                // looked at.
                amount = int.Parse(args[1]);
            }
            catch (System.Exception ) {
                throw CPU.O(lk.HZ(this), "You must provide an integer. Provided [{0}].", args[1]);
            }
            Yk date;
            try {
                date = Yk.O(args[2]);
            }
            catch (System.Exception ) {
                throw CPU.O(lk.HZ(this), "The value is not a valid datetime. Provided [{0}].", args[2]);
            }
            string format = null;
            if ((args.Length > 3)) {
                format = args[3];
            }
            // Lower-cased for the lookup, so "YYYY" matches "yyyy"; null becomes "" and reaches
            // the default error.
            string part = ((args[0] == null) ? "" : args[0].ToLower());
            int partCode = -1;
            if (DateParts.ContainsKey(part)) {
                partCode = ((int) (DateParts.E(part)));
            }
            switch (partCode) {
                case 0:
                    date.D(amount);
                    break;
                case 1:
                    // A quarter is three months, so an amount of 2 passes 6 to m.
                    date.m((amount * 3));
                    break;
                case 2:
                    date.m(amount);
                    break;
                // Day of year, day and weekday all add plain days through T.
                case 3:
                    date.T(amount);
                    break;
                case 4:
                    date.T(amount);
                    break;
                case 5:
                    // A week is seven days, so an amount of -2 passes -14 to T.
                    date.T((7 * amount));
                    break;
                case 6:
                    date.T(amount);
                    break;
                case 7:
                    date.p(amount);
                    break;
                case 8:
                    date.Q(amount);
                    break;
                case 9:
                    date.J(amount);
                    break;
                case 10:
                    date.C(amount);
                    break;
                case 11:
                    throw CPU.O("dateadd", "Microsecond is not yet supported.");
                case 12:
                    throw CPU.O("dateadd", "Nanosecond is not yet supported.");
                default:
                    throw CPU.O("dateadd", "Invalid date part string [{0}].", part);
            }
            // A fourth argument, even an empty string, is passed to cl; ToString() is used only
            // when it is absent.
            if ((format == null)) {
                return date.ToString();
            }
            return date.cl(format);
        }
        
        /// <summary>
        /// The switch above relies on these codes, running from year at 0 to nanosecond at 12, with
        /// each alias sharing its full name's code.
        /// </summary>
        static CPn() {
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
        /// Static and shared by every instance; it is filled only by the static constructor.
        /// </summary>
        private static hCo DateParts;
    }
}
