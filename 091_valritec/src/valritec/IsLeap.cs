/*
 * Reports whether the year in the attribute value is a leap year. It returns the first parameter
 * (default "true") or the second (default "false"). Jh does the work and fz returns its rsb:info
 * description.
 */
namespace valritec
{
    class IsLeap : Ank, gU
    {
        public string fz()
        {
            return "<rsb:info title='[rss:attr | " + Any.Ql(this) + "([ifleap][, ifnotleap])]' desc='Returns true (or ifleap) if the 4-digit year represented by the attribute value is a leap year, false (or ifnotleap) otherwise.'><ns prefix='Date'           name=http://www.formatters.example/formatters/date /><input name='ifleap'    desc='The optional value returned if the attribute value is a leap year.' default='true'  /><input name='ifnotleap' desc='The optional value returned if the attribute value is not a leap year.' default='false' /><output desc='True (or ifleap) if the year is leap. False (or ifnotleap) otherwise.' /></rsb:info>";
        }

        public override string Jh(string value, string[] parameters)
        {
            string ifLeap = parameters != null && parameters.Length > 0 ? parameters[0] : "true";
            string ifNotLeap = parameters != null && parameters.Length > 1 ? parameters[1] : "false";

            // When Any.Rx(value) is true, the year is never handed to AnB.p and ifnotleap is
            // returned.
            if (!Any.Rx(value))
            {
                int year = Any.kw(value, 1);

                return !AnB.p(year) ? ifNotLeap : ifLeap;
            }

            return ifNotLeap;
        }
    }
}
