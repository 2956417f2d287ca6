/*
 * Builds a time-of-day string from five integer arguments: hour, minute, seconds, fraction and
 * precision. Mr parses each argument in order and stops at the first that fails, with its own
 * message. It then checks the ranges and formats the result; Info only returns the descriptor.
 */
using MelmeTro;

using System;
using System.Web;

namespace dwo240f {
  class DNE : DMq, RSBFormatter {
    public String Info() {
      string info = "<rsb:info title='" +
              "TIMEFROMPARTS" + "(" +
              "integer_hour, integer_minute, integer_seconds, integer_fractions, integer_precision" +
              ")' " +
                 "desc='Returns the time value for the specified time and with the specified precision.'>" +
                 "<ns prefix=SqlDate \t" +
                 "name=http://www.melmetro.com/formatters/string />" +
                 "<input name='hour' " +
                    "desc='The integer expression specifying the hour.' req='true'/>" +
                 "<input name='minute' " +
                    "desc='The integer expression specifying the minute.' req='true'/>" +
                 "<input name='seconds' " +
                    "desc='The integer expression specifying the seconds.' req='true'/>" +
                 "<input name='fractions' " +
                    "desc='The integer expression specifying the fractions of the second.' req='true'/>" +
                 "<input name='precision ' " +
                    "desc='The integer expression specifying the precision of the fraction.' req='true'/>" +
                 "<output desc='The datetime value for the specified time and with the specified precision.' xs:type='datetime'/>" +
                 "</rsb:info>";
      return info;
    }

    public override String Mr(string[] a) {
      if(a.Length != 5) {
        throw DuB.c(LA.hn(this), "You must set five parameters.");
      }

      // Each parse is wrapped separately so the error names the argument that failed; null text
      // and non-integer text both land in the catch.
      int hour, minute, seconds, fraction, precision;
      try {
        hour = int.Parse(a[0]);
      } catch(Exception e) {
        e.GetType();
        throw DuB.c(LA.hn(this), "Hour is not a valid value.");
      }
      try {
        minute = int.Parse(a[1]);
      } catch(Exception e) {
        e.GetType();
        throw DuB.c(LA.hn(this), "Minutes is not a valid value.");
      }
      try {
        seconds = int.Parse(a[2]);
      } catch(Exception e) {
        e.GetType();
        throw DuB.c(LA.hn(this), "Seconds is not a valid value.");
      }
      try {
        fraction = int.Parse(a[3]);
      } catch(Exception e) {
        e.GetType();
        throw DuB.c(LA.hn(this), "Fraction is not valid.");
      }
      try {
        precision = int.Parse(a[4]);
      } catch(Exception e) {
        e.GetType();
        throw DuB.c(LA.hn(this), "Precision parameter is not valid.");
      }

      // Range checks throw RSBException directly rather than going through DuB.c. Hour must be 0
      // to 23, minute and seconds 0 to 59, and precision 0 to 7; the fraction value itself is not
      // range-checked.
      if(!(hour >= 0 && hour <= 23))
        throw new RSBException(LA.hn(this), "Value of hour does not fall into the valid range.");

      if(!(minute >= 0 && minute <= 59))
        throw new RSBException(LA.hn(this), "Value of minute does not fall into the valid range.");

      if(!(seconds >= 0 && seconds <= 59))
        throw new RSBException(LA.hn(this), "Value of seconds does not fall into the valid range.");

      if(!(precision >= 0 && precision <= 7))
        throw new RSBException(LA.hn(this), "Value of precision does not fall into the valid range.");

      // Parts are not zero-padded: hour 9, minute 5 and seconds 3 give "9:5:3".
      string out1 = hour + ":" + minute + ":" + seconds;
      string out2 = fraction + "";
      // The fraction's decimal digits are cut or right-padded with zeros to exactly precision
      // characters. Example: fraction 5 with precision 3 becomes "500", and fraction 12345 with
      // precision 2 becomes "12".
      if(precision <= out2.Length)
        out2 = out2.Substring(0, precision);
      else {
        for(int i = precision - out2.Length; i > 0; i--) {
          out2 += "0";
        }
      }

      // Precision 0 empties out2, so no decimal point is added; otherwise the arguments 9, 5, 3,
      // 5, 3 yield "9:5:3.500".
      if(out2.Length > 0)
        out1 += "." + out2;

      string str = out1;
      return str;
    }
  }

}
