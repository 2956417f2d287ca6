/*
 * Evaluates SMALLDATETIMEFROMPARTS by parsing five integer arguments (year, month, day, hour and
 * minute), each with its own error message. It then builds a SimpleDate with seconds fixed at zero
 * and formats it with the "yyyy-MM-dd HH:mm:ss" mask. The parts are parsed in argument order, so
 * the first invalid one is the one reported.
 */
using EvdeFen.ODBCm.Engine;
using System;
using System.Web;
using System.Web.UI;
using System.Windows.Forms;

namespace evdefen.client.odbcm.engine.local {
    internal class S_X86_SMALLDATETIMEFROMPARTS_VALUE : CustomFormulaValue {
        public string GetSignature() {
            string desc =
    "<rsb:info title='SMALLDATETIMEFROMPARTS(integer_year, integer_month, integer_day, integer_hour, integer_minute)' "
        + "desc='Returns the datetime value for the specified date and time.'>"
        + "<ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string />"
        + "<input name='year' desc='The integer expression specifying the year.' req='true'/>"
        + "<input name='month' desc='The integer expression specifying the month.' req='true'/>"
        + "<input name='day' desc='The integer expression specifying the day.' req='true'/>"
        + "<input name='hour' desc='The integer expression specifying the hour.' req='true'/>"
        + "<input name='minute' desc='The integer expression specifying the minute.' req='true'/>"
        + "<output desc='The datetime value for the specified date and time.' xs:type='datetime'/></rsb:info>";
            return desc;
        }

        public override string Evaluate(string[] values) {
            // Exactly five arguments are accepted.
            if (values.Length != 5) {
                throw CommonUtil.CreateInvalidFormulaException(GetType().Name, "You must set five parameters.");
            }

            int year;
            try {
                // Int32.Parse rejects null, decimal or non-numeric text and values outside the int
                // range. Each failure becomes an invalid-formula exception that names the field.
                year = Int32.Parse(values[0]);
            }
            catch (Exception) {
                throw CommonUtil.CreateInvalidFormulaException(GetType().Name, "Year is not a valid value.");
            }

            int month;
            try {
                month = Int32.Parse(values[1]);
            }
            catch (Exception) {
                throw CommonUtil.CreateInvalidFormulaException(GetType().Name, "Month is not a valid value.");
            }

            int day;
            try {
                day = Int32.Parse(values[2]);
            }
            catch (Exception) {
                throw CommonUtil.CreateInvalidFormulaException(GetType().Name, "Day is not a valid value.");
            }

            int hour;
            try {
                hour = Int32.Parse(values[3]);
            }
            catch (Exception) {
                throw CommonUtil.CreateInvalidFormulaException(GetType().Name, "Hour is not a valid value.");
            }

            int minute;
            try {
                minute = Int32.Parse(values[4]);
            }
            catch (Exception) {
                throw CommonUtil.CreateInvalidFormulaException(GetType().Name, "Minutes is not a valid value.");

            }

            // No range check on month, day, hour or minute happens here; the parsed values go to
            // SimpleDate as given.
            return (new SimpleDate(year, month, day, hour, minute, 0)).ToString("yyyy-MM-dd HH:mm:ss");
        }
    }
}
