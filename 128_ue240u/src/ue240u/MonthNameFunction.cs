/*
 * Maps a single argument to an English month name. The result is null when X holds for the
 * argument or its text form is empty. An FH argument is used directly; any other argument first
 * goes through Clr.K.Yp, and if that gives null the result is null too.
 */
using ue240u;

namespace ue240u
{
    internal class MonthNameFunction : Clr
    {
        // MONTHNAME(expression) -- returns the name of the month.
        public MonthNameFunction() : base("MONTHNAME", 16, 1, 1)
        {
        }

        public override object Sh(CNH a, object[] b)
        {
            object value;
            if (X(b[0]) || Clr.K.SM(b[0], null).Length <= 0)
            {
                value = null;
            }
            else if (b[0] is FH)
            {
                // The value from v(), minus one, indexes _months, so 1 gives "January" and 12
                // gives "December".
                value = _months[((FH)b[0]).v() - 1];
            }
            else
            {
                FH date = Clr.K.Yp(b[0], null);
                value = (date == null) ? null : _months[date.v() - 1];
            }

            return value;
        }

        // Months stored as indexes in the name array, 0-based so month 1-12 → 0-11
        private static string[] _months = new string[]{
            "January", "February", "March", "April", "May", "June",
            "July", "August", "September", "October", "November", "December"
        };
    }
}
