/*
 * Builds a date from a year and a day-of-year for MAKEDATE. Both are parsed from their text with
 * -1 as the fallback, and a year outside 0 to 9999 or a day below 1 gives null.
 */
using Evdefen.CSharp;
using Evdefen.CSharp.Converter;
using Evdefen.CSharp.Expression;

namespace Evdefen.CSharp.Expression.Functions
{
    class Makedate : RSqlFunction
    {
        public Makedate() : base("MAKEDATE", 5, 2, 2) { }

        public override object Evaluate(QueryContext context, object[] args)
        {
            CheckNulls(args);

            if (IsNull(args[0]) || IsNull(args[1])) { return null; }
            int year, doy;
            year = StringUtil.ParseInt(args[0] + "", -1);
            doy = StringUtil.ParseInt(args[1] + "", -1);
            if (doy < 1 || year < 0 || year > 9999) return null;

            // Years below 70 gain 2000 and years 70 to 99 gain 1900, so 5 becomes 2005 and 85
            // becomes 1985.
            if(year < 70 ) year += 2000;
            if(year >= 70 && year <= 99) year += 1900;

            DateValue lMax = new DateValue(9999, 12, 31);
            DateValue lComp = new DateValue(year, 1, 1);

            // Days past the 9999-12-31 limit give null; otherwise day 1 is the first day of the
            // year.
            if (doy - 1 > lMax.DaysBetween(lComp, 0)) return null;
            lComp.DaysAdd(doy - 1);
            return lComp;
        }
    }
}
