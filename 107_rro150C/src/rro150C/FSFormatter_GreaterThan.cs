/*
 * Compares the attribute value numerically against one required parameter and returns either the
 * strings "true"/"false" or alternatives the caller supplies. FSFormatter_Gt gives the same
 * behavior under a shorter name.
 */
using System;

namespace rro150C {
  class FSFormatter_GreaterThan : FSFormatter, iRIFormatterInformation {
    public string Get() {
      string s = "<rsb:info title='[rss:attr | " + Utils.getName(this) + "(value"
                    + "[, ifgreater]"
                    + "[, ifnotgreater]"
                    + ")]' desc='Returns true (or ifgreater) if the attribute value is greater than the parameter value, false (or ifnotgreater) otherwise.'>"
                    + "<ns prefix=Math             name=http://www.melmetro.com/formatters/math />"
                    + "<input name='value' desc='The numeric value to compare with the attribute value.' required='true' />"
                    + "<input name='ifgreater'    desc='The optional value returned if the attribute value is greater than the parameter value.' default='true'  />"
                    + "<input name='ifnotgreater' desc='The optional value returned if the attribute value is not greater than the parameter value.' default='false' />"
                    + "<output desc='The string true/false or ifgreater/ifnotgreater as described.'/></rsb:info>";
      return s;
    }
    public override string Save(string val, string[] parameters) {
      // The comparison value is required; without it the call fails with a formatter exception and
      // returns no result.
      if (parameters.Length < 1) {
        throw new RIFormatterException(Utils.getName(this), "You must set one parameter.");
      }

      double value1 = Utils.toDouble(val, 0d);
      double value2 = Utils.toDouble(parameters[0], 0d);

      // The optional second and third parameters replace "true" and "false".
      string ifgreater = parameters != null && parameters.Length > 1 ? parameters[1] : "true";
      string ifnotgreater = parameters != null && parameters.Length > 2 ? parameters[2] : "false";

      // The test is strict: "5" against "3" returns ifgreater, but "3" against "3" returns
      // ifnotgreater.
      string returnValue = value1 > value2 ? ifgreater : ifnotgreater;

      return returnValue;
    }
  }
  class FSFormatter_Gt: FSFormatter_GreaterThan { }
}
