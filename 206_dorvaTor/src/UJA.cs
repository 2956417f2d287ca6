/*
 * Implements SMALLDATETIMEFROMPARTS as a string function. YB returns its XML descriptor, which
 * lists five required integer inputs and a datetime output. Yi needs exactly five arguments and
 * parses them in the order year, month, day, hour, minute. It then builds a Ung with seconds fixed
 * at 0 and returns that value's Ca text for the pattern "yyyy-MM-dd HH:mm:ss".
 */
using System;

namespace dorvaTor {
    class UJA : AB, Al {
        public string YB() {
            string info = "<rsb:info title='SMALLDATETIMEFROMPARTS(integer_year, integer_month, integer_day, integer_hour, integer_minute)' desc='Returns the datetime value for the specified date and time.'><ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string /><input name='year' desc='The integer expression specifying the year.' req='true'/><input name='month' desc='The integer expression specifying the month.' req='true'/><input name='day' desc='The integer expression specifying the day.' req='true'/><input name='hour' desc='The integer expression specifying the hour.' req='true'/><input name='minute' desc='The integer expression specifying the minute.' req='true'/><output desc='The datetime value for the specified date and time.' xs:type='datetime'/></rsb:info>";
            return info;
        }


        public override string Yi(string[] values) {
            // The count is checked first, so a wrong count is reported before any argument is
            // parsed.
            if (values.Length != 5) {
                throw PJ.p(Uni.fM(this), "You must set five parameters.");
            }

            int y;
            try {
                // int.Parse accepts surrounding whitespace and a sign. Null, non-numeric and
                // out-of-range text all land in the catch, so each argument has one message for
                // every kind of failure.
                y = int.Parse(values[0]);
            } catch (Exception e) {
                throw PJ.p(Uni.fM(this), "Year is not a valid value.");
            }

            int M;
            try {
                M = int.Parse(values[1]);
            } catch (Exception e) {
                throw PJ.p(Uni.fM(this), "Month is not a valid value.");
            }

            int d;
            try {
                d = int.Parse(values[2]);
            } catch (Exception e) {
                throw PJ.p(Uni.fM(this), "Day is not a valid value.");
            }

            int h;
            try {
                h = int.Parse(values[3]);
            } catch (Exception e) {
                throw PJ.p(Uni.fM(this), "Hour is not a valid value.");
            }

            int m;
            try {
                m = int.Parse(values[4]);
            } catch (Exception e) {
                throw PJ.p(Uni.fM(this), "Minutes is not a valid value.");
            }

            Ung dt = new Ung(y, M, d, h, m, 0);

            string result = dt.Ca("yyyy-MM-dd HH:mm:ss");


            return result;
        }
    }
}
