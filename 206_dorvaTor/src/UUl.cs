/*
 * Implements TIMEFROMPARTS, building a time string from hour, minute, seconds, a fraction and its
 * precision. Yi parses all five arguments first, then range-checks hour 0 to 23, minute and
 * seconds 0 to 59 and precision 0 to 7. Finally it joins the parts, fitting the fraction's digits
 * to the precision.
 */
using System;

namespace dorvaTor {
    class UUl : AB, Al {
        public string YB() {
            string info = "<rsb:info title='TIMEFROMPARTS(integer_hour, integer_minute, integer_seconds, integer_fractions, integer_precision)' desc='Returns the time value for the specified time and with the specified precision.'><ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string /><input name='hour' desc='The integer expression specifying the hour.' req='true'/><input name='minute' desc='The integer expression specifying the minute.' req='true'/><input name='seconds' desc='The integer expression specifying the seconds.' req='true'/><input name='fractions' desc='The integer expression specifying the fractions of the second.' req='true'/><input name='precision ' desc='The integer expression specifying the precision of the fraction.' req='true'/><output desc='The datetime value for the specified time and with the specified precision.' xs:type='datetime'/></rsb:info>";
            return info;
        }



        public override string Yi(string[] values) {
            if (values.Length != 5) {
                throw PJ.p(Uni.fM(this), "You must set five parameters.");
            }

            int result;
            try {
                result = int.Parse(values[0]);
            } catch (Exception ex) {
                throw PJ.p(Uni.fM(this), "Hour is not a valid value.");
            }

            int result2;
            try {
                result2 = int.Parse(values[1]);
            } catch (Exception ex) {
                throw PJ.p(Uni.fM(this), "Minutes is not a valid value.");
            }

            int result3;
            try {
                result3 = int.Parse(values[2]);
            } catch (Exception ex) {
                throw PJ.p(Uni.fM(this), "Seconds is not a valid value.");
            }

            int num;
            try {
                num = int.Parse(values[3]);
            } catch (Exception ex) {
                throw PJ.p(Uni.fM(this), "Fraction is not valid.");
            }

            int num2;
            try {
                num2 = int.Parse(values[4]);
            } catch (Exception ex) {
                throw PJ.p(Uni.fM(this), "Precision parameter is not valid.");
            }

            // Range checks run only after all five parses, so an unparsable precision is reported
            // before an hour of 25. Range failures throw a new UgQ instead of going through PJ.p.
            if (result < 0 || result > 23) {
                throw new UgQ(Uni.fM(this), "Value of hour does not fall into the valid range.");
            }

            if (result2 < 0 || result2 > 59) {
                throw new UgQ(Uni.fM(this), "Value of minute does not fall into the valid range.");
            }

            if (result3 < 0 || result3 > 59) {
                throw new UgQ(Uni.fM(this), "Value of seconds does not fall into the valid range.");
            }

            if (num2 < 0 || num2 > 7) {
                throw new UgQ(Uni.fM(this), "Value of precision does not fall into the valid range.");
            }

            // The parts are not zero-padded, so 9, 5 and 3 give "9:5:3".
            string text = result + ":" + result2 + ":" + result3;
            string text2 = num + "";
            // The fraction's digits are padded with trailing zeros or cut to the precision:
            // fraction 5 at precision 3 gives "500", and fraction 12345 at precision 2 gives "12".
            // The fraction itself has no range check.
            if (num2 > text2.Length) {
                for (int num3 = num2 - text2.Length; num3 > 0; num3--) {
                    text2 += "0";
                }
            } else if (num2 <= 0) {
                text2 = "";
            } else {
                text2 = text2.Substring(0, num2);
            }

            // The point is added only when fraction digits remain, so precision 0 ends with the
            // seconds, as in "9:5:3".
            if (text2.Length > 0) {
                text = text + "." + text2;
            }

            return text;
        }
    }
}
