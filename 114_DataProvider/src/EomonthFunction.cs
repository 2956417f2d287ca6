/*
 * Implements EOMONTH, which takes a start date and an optional month count. A null or empty date,
 * a date that fails conversion, or a non-integer month count each raise a function error.
 * Otherwise T is applied to the converted date with the month count plus one. A new DateFormatter
 * is then built from that date's W() and q() values with day 1, W(-1) is applied to it, and that
 * object is returned.
 */
using System;

namespace DataProvider
{
    class EomonthFunction : FunctionBase
    {
        public EomonthFunction()
            : base("EOMONTH", 5, 1, 2)
        {
        }

        public override object Evaluate(object[] b) {
            ValidateParameters(b);
            
            if (b[0] == null) {
                throw SqlErrors.r("Function", SqlErrors.W("The parameter is not a valid value.", new object[0]));
            }

            string startDate = Converter.q(b[0], null);
            string m = "";

            if (b.Length > 1) {
                m = Converter.q(b[1], null);
            }

            int mtoAdd = 0;

            // Catches an empty date string; a null argument was already rejected above.
            if (startDate == null || startDate.Length <= 0) {
                throw SqlErrors.r("Function", SqlErrors.W("The value for start_date is not a valid date.", new object[0]));
            }

            DateFormatter date;
            try {
                // The fallback passed here is new DateFormatter(0L). Any exception from the
                // conversion is reported as an invalid start_date.
                date = Converter.Y(startDate, new DateFormatter(0L));
            } catch(Exception ex) {
                throw SqlErrors.r("Function", SqlErrors.W("The value for start_date is not a valid date.", new object[0]));
            }

            // A missing or empty month_to_add leaves mtoAdd at 0, so T then receives 1.
            if (m != null && m.Length > 0) {
                try {
                    mtoAdd = Converter.X(m, 0);
                } catch (Exception ex) {
                    throw SqlErrors.r("Function", SqlErrors.W("The value for month_to_add must be an integer.", new object[0]));
                }
            }

            // With no month argument this passes 1; with month_to_add -2 it passes -1.
            date.T(mtoAdd+ 1);

            // The constructor receives day 1 before W(-1) is applied to the result.
            DateFormatter endOfMonth = new DateFormatter(date.W(), date.q(), 1);
            endOfMonth.W(-1);
            return endOfMonth;
        }
    }
}
