/*
 * Tests whether the attribute value lies in an inclusive numeric range set by two required
 * parameters, and returns "true"/"false" or two optional replacement strings.
 */
using System;

namespace rro150C {
  class FSFormatter_IsBetween : FSFormatter, iRIFormatterInformation  {
    public string Get() {
      return "<rsb:info title='[rss:attr | isbetween(integer_lowvalue"
              + ", integer_highvalue"
              + "[, ifbetween]"
              + "[, ifnotbetween])]"
              + "' desc='Returns true (or ifbetween) if the attribute value is greater than or equal to the first parameter value "
              + "and less than or equal to the second parameter value, false (or ifnotbetween) otherwise.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math />"
        + "<input name='lowvalue' desc='The lower bound of the range to check.' required='true' />"
        + "<input name='highvalue' desc='The higher bound of the range to check.' required='true' />"
        + "<input name='ifbetween'    desc='The optional value returned if the attribute value is greater than or equal to the first parameter value and less than or equal to the second parameter value.' default='true'  />"
        + "<input name='ifnotbetween' desc='The optional value returned if the attribute value is less than the first parameter value or greater than the second parameter value.' default='false' />"
        + "<output desc='The string true/false or ifbetween/ifnotbetween as described.'/></rsb:info>";
    }
    public override string Save(string val, string[] parameters) {
      // Both bounds are required; fewer than two parameters raise a formatter exception.
      if (parameters.Length < 2) {
        throw new RIFormatterException(Utils.getName(this), "You must set two parameters.");
      }

      double value1 = Utils.toDouble(val, 0d);
      double value2 = Utils.toDouble(parameters[0], 0d);
      double value3 = Utils.toDouble(parameters[1], 0d);

      string ifis = parameters != null && parameters.Length > 2 ? parameters[2] : "true";
      string ifisnot = parameters != null && parameters.Length > 3 ? parameters[3] : "false";

      // Both ends are inclusive: value 10 with bounds 1 and 10 returns ifis. The bounds are not
      // swapped, so when the low value is above the high value, no value passes both tests and
      // ifisnot is always returned.
      string returnValue = (value1 >= value2 && value1 <= value3 ) ? ifis : ifisnot;

      return returnValue;
    }
  }
}
